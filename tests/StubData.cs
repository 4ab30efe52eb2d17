using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DsMonitor.Tests
{
    /// <summary>
    /// The stand-ins' data file, named by DSMONITOR_STUB_DATA for the managed WMI stand-in and
    /// the native printer stand-in alike, and the firmware tables beside the exe.
    /// </summary>
    public static class StubData
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "dsmonitor-tests-" + Environment.ProcessId);

        public static readonly string FilePath = Path.Combine(Folder, "stub-data.txt");

        [DllImport("libc.so.6")]
        private static extern int setenv(string name, string value, int overwrite);

        static StubData()
        {
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("DSMONITOR_STUB_DATA", FilePath);
            setenv("DSMONITOR_STUB_DATA", FilePath, 1);
        }

        /// <summary>
        /// Writes the data file from groups of lines.
        /// </summary>
        public static void Write(params string[][] groups)
        {
            File.WriteAllLines(FilePath, groups.SelectMany(lines => lines));
        }

        /// <summary>
        /// A printer as Windows lists it, with its queue.
        /// </summary>
        public static string[] Windows(string name, string port, string driver = "DS-RX1", bool workOffline = false, int jobs = 0)
        {
            return new[]
            {
                $"Win32_Printer;Name={name};DriverName={driver};PortName={port};WorkOffline={workOffline}",
                $"Win32_PerfFormattedData_Spooler_PrintQueue;Name={name};Jobs={jobs}"
            };
        }

        /// <summary>
        /// The printer on a port, as the printer stand-in answers for it.
        /// </summary>
        public static string[] Printer(string port, string values)
        {
            return new[] { "Printer;Port=" + port + ";" + values };
        }

        /// <summary>
        /// Writes a firmware table file beside the exe, runs the action and empties the file again.
        /// </summary>
        public static void WithTable(string fileName, string content, Action action)
        {
            string path = Path.Combine(ApplicationModule.FirmwareUpdateDirectory, fileName);
            File.WriteAllText(path, content);
            try
            {
                action();
            }
            finally
            {
                File.WriteAllText(path, string.Empty);
            }
        }
    }
}
