using System.IO;
using System.Reflection;

namespace DsMonitor
{
    /// <summary>
    /// The folders that ship beside DsMonitor.exe.
    /// </summary>
    public static class ApplicationModule
    {
        /// <summary>
        /// Gets the folder that holds DsMonitor.exe.
        /// </summary>
        public static string ApplicationDirectory
        {
            get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
        }

        /// <summary>
        /// Gets the folder of the language files (Res beside the exe).
        /// </summary>
        public static string ResDirectory
        {
            get { return Path.Combine(ApplicationDirectory, "Res"); }
        }

        /// <summary>
        /// Gets the folder of the firmware and colour data tables and files (FirmwareUpdate beside
        /// the exe).
        /// </summary>
        public static string FirmwareUpdateDirectory
        {
            get { return Path.Combine(ApplicationDirectory, "FirmwareUpdate"); }
        }
    }
}
