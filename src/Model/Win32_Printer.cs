using System;
using System.Collections.Generic;
using System.Management;

namespace DsMonitor.Model
{
    /// <summary>
    /// A printer that Windows knows, read through WMI.
    /// </summary>
    public class Win32_Printer
    {
        /// <summary>
        /// Gets or sets the printer name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the name of the printer's driver.
        /// </summary>
        public string DriverName { get; set; }

        /// <summary>
        /// Gets or sets the name of the port the printer is on.
        /// </summary>
        public string PortName { get; set; }

        /// <summary>
        /// Gets or sets whether the printer is set to work offline.
        /// </summary>
        public bool WorkOffline { get; set; }

        /// <summary>
        /// Gets or sets the number of jobs in the printer's queue.
        /// </summary>
        public int Jobs { get; set; }

        /// <summary>
        /// Reads Windows' printers and the job count of each one's print queue.
        /// </summary>
        public static Win32_Printer[] GetPrinters()
        {
            var jobs = new Dictionary<string, int>();
            ForEach("Win32_PerfFormattedData_Spooler_PrintQueue", queue =>
            {
                jobs[Convert.ToString(queue["Name"])] = Convert.ToInt32(queue["Jobs"]);
            });

            var printers = new List<Win32_Printer>();
            ForEach("Win32_Printer", item =>
            {
                var printer = new Win32_Printer();
                printer.Name = Convert.ToString(item["Name"]);
                printer.DriverName = Convert.ToString(item["DriverName"]);
                printer.PortName = Convert.ToString(item["PortName"]);
                printer.WorkOffline = Convert.ToBoolean(item["WorkOffline"]);

                int count;
                jobs.TryGetValue(printer.Name, out count);
                printer.Jobs = count;
                printers.Add(printer);
            });
            return printers.ToArray();
        }

        /// <summary>
        /// Hands each instance of a WMI class to the action.
        /// </summary>
        private static void ForEach(string className, Action<ManagementBaseObject> action)
        {
            using (var searcher = new ManagementObjectSearcher("SELECT * FROM " + className))
            using (ManagementObjectCollection results = searcher.Get())
            {
                foreach (ManagementBaseObject item in results)
                {
                    action(item);
                }
            }
        }
    }
}
