using System.Runtime.InteropServices;
using System.Text;

namespace DsMonitor.Common
{
    /// <summary>
    /// The printer library (DsPrinterApi.dll beside the exe). Each call addresses a printer by
    /// its port name and returns one of the Result codes.
    /// </summary>
    public static class DsPrinterApi
    {
        /// <summary>
        /// The call succeeded.
        /// </summary>
        public const int ResultOk = 0;

        /// <summary>
        /// The printer does not know the value yet.
        /// </summary>
        public const int ResultNotAvailable = 1;

        /// <summary>
        /// No printer answers on the port.
        /// </summary>
        public const int ResultNoPrinter = -1;

        /// <summary>
        /// The printer refused the data.
        /// </summary>
        public const int ResultRejected = -2;

        /// <summary>
        /// Text items of DspGetText.
        /// </summary>
        public const int TextMediaSize = 0;
        public const int TextRfidMediaClass = 1;
        public const int TextSerialNo = 2;
        public const int TextFirmwareVersion = 3;

        /// <summary>
        /// Number items of DspGetCount; CountColorDataDpi is the dpi of the colour data in use.
        /// </summary>
        public const int CountMedia = 0;
        public const int CountLife = 1;
        public const int CountMatte = 2;
        public const int CountColorDataDpi = 3;

        /// <summary>
        /// Reads the printer's status code.
        /// </summary>
        [DllImport("DsPrinterApi", CharSet = CharSet.Ansi)]
        public static extern int DspGetStatus(string portName, out int status);

        /// <summary>
        /// Reads a text item into the buffer.
        /// </summary>
        [DllImport("DsPrinterApi", CharSet = CharSet.Ansi)]
        public static extern int DspGetText(string portName, int item, StringBuilder buffer, int bufferSize);

        /// <summary>
        /// Reads a number item.
        /// </summary>
        [DllImport("DsPrinterApi", CharSet = CharSet.Ansi)]
        public static extern int DspGetCount(string portName, int item, out int count);

        /// <summary>
        /// Reads the version and checksum of the colour data for a dpi; ResultNotAvailable until
        /// the printer has printed in that mode.
        /// </summary>
        [DllImport("DsPrinterApi", CharSet = CharSet.Ansi)]
        public static extern int DspGetColorData(string portName, int dpi, StringBuilder version, StringBuilder checksum, int bufferSize);

        /// <summary>
        /// Sends firmware to the printer.
        /// </summary>
        [DllImport("DsPrinterApi", CharSet = CharSet.Ansi)]
        public static extern int DspSendFirmware(string portName, byte[] data, int length);

        /// <summary>
        /// Sends the colour data for a dpi, with its version and checksum, to the printer.
        /// </summary>
        [DllImport("DsPrinterApi", CharSet = CharSet.Ansi)]
        public static extern int DspSendColorData(string portName, int dpi, string version, string checksum, byte[] data, int length);
    }
}
