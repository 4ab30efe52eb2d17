using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace DsMonitor.Model
{
    /// <summary>
    /// The monitor log: a UTF-8 text file under the user's local application data folder, one
    /// tab-separated line for each printer read.
    /// </summary>
    public static class PrinterInfoTrace
    {
        /// <summary>
        /// Gets the path of the monitor log.
        /// </summary>
        public static string FilePath
        {
            get
            {
                string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                return Path.Combine(folder, "DsMonitor", "MonitorLog.txt");
            }
        }

        /// <summary>
        /// Appends a line for each printer; an empty array writes nothing.
        /// </summary>
        public static void Write(PrinterInformation[] printerInfos)
        {
            if (printerInfos.Length == 0)
            {
                return;
            }

            var lines = printerInfos.Select(info => string.Join("\t", new object[]
            {
                info.Time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), info.Name, info.Status, info.StatusDescription,
                info.Media, info.MediaCount, info.RfidMediaClass, info.LifeCount, info.SerialNo, info.MatteCount,
                info.FirmwareVersion, info.ColorDataDpi, info.ColorData300.Version, info.ColorData300.Checksum,
                info.ColorData600.Version, info.ColorData600.Checksum, info.FirmwareMatching
            }).Replace("\n", " "));

            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.AppendAllLines(FilePath, lines, Encoding.UTF8);
        }
    }
}
