/*
 * Writes sets of Windows printers and printer answers to StubData's file, then checks which
 * printers the monitor lists and how their status and counts read. It also checks what a refresh
 * changes, the lines written to the monitor log and when the firmware tables load. StartMonitor
 * loads the tables before the first scan, and later calls in a test work on the printers that scan
 * found.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using DsMonitor.Model;
using DsMonitor.Properties;
using DsMonitor.ViewModel;
using Xunit;

namespace DsMonitor.Tests
{
    /// <summary>
    /// The monitor as App joins it: tables loaded, printers scanned, then refreshed.
    /// </summary>
    public class PrinterMonitorTests
    {
        /// <summary>
        /// A complete answer from an idle printer that holds 300 dpi colour data only.
        /// </summary>
        private const string Idle = "Status=0;MediaSize=6x8;MediaCount=120;RfidMediaClass=A;LifeCount=5000;SerialNo=S0001;"
            + "MatteCount=20;FirmwareVersion=1.10;ColorDataDpi=300;ColorData300Version=C300A;ColorData300Checksum=1A2B";

        private static PrinterMonitor StartMonitor()
        {
            // The firmware check's dialogs are WPF.
            Settings.Default.FirmwareCheck = false;
            var monitor = new PrinterMonitor();
            Assert.True(monitor.LoadFirmwareTables());
            monitor.ScanPrinters();
            return monitor;
        }

        private static void WriteOffice()
        {
            // Printers are written as B, A, C, so the sorted list below comes from the monitor.
            // Photo A has two queued jobs, Photo C reports status 103, Photo D has no answer line,
            // Office uses another driver and Photo E is set to work offline.
            StubData.Write(
                StubData.Windows("Photo B", "USB002"), StubData.Printer("USB002", Idle),
                StubData.Windows("Photo A", "USB001", jobs: 2), StubData.Printer("USB001", "Status=103;MediaSize=5x7"),
                StubData.Windows("Photo C", "USB003"), StubData.Printer("USB003", "Status=103;MediaSize=4x6"),
                StubData.Windows("Photo D", "USB004"),
                StubData.Windows("Office", "USB005", driver: "Laser 9"), StubData.Printer("USB005", Idle),
                StubData.Windows("Photo E", "USB006", workOffline: true), StubData.Printer("USB006", Idle));
        }

        [Fact]
        public void ScanListsAcceptedOnlinePrintersInNameOrderAndTheirErrors()
        {
            WriteOffice();

            PrinterMonitor monitor = StartMonitor();

            // Office, with its other driver, and Photo E, working offline, are left out; the rest
            // follow name order.
            Assert.Equal(new[] { "Photo A", "Photo B", "Photo C", "Photo D" }, monitor.Printers.Select(p => p.Name));
            PrinterViewModel idle = monitor.Printers[1];
            Assert.Equal(("Idle", false, false, false), (idle.Status, idle.IsError, idle.IsPrinting, idle.IsOffline));
            Assert.Equal(("6x8", 120, "A", 5000, "S0001", 20, "1.10"),
                (idle.Media, idle.MediaCount, idle.RfidMediaClass, idle.LifeCount, idle.SerialNo, idle.MatteCount, idle.FirmwareVersion));
            // ColorDataDpi=300 gives the current dpi, and the 300 dpi version and checksum come
            // from the answer line.
            Assert.Equal((300, true, "C300A", "1A2B"),
                (idle.GetCurrentColorDataDpi(), idle.IsColorData300Available, idle.GetColorDataVersion(300), idle.ColorData300.Checksum));
            Assert.Equal((false, null), (idle.IsColorData600Available, idle.GetColorDataVersion(600)));

            // Queued jobs: printing, and the printer itself was not asked.
            PrinterViewModel queued = monitor.Printers[0];
            Assert.True(queued.IsPrinting);
            Assert.False(queued.IsError);
            // Its answer line says Status=103 and MediaSize=5x7, yet neither shows here.
            Assert.Null(queued.Media);

            // No answer on the port: offline, not an error.
            PrinterViewModel silent = monitor.Printers[3];
            Assert.Equal(("Offline", true, false), (silent.Status, silent.IsOffline, silent.IsError));

            // Only Photo C notifies, with status 103 read as a paper jam, because Photo A's answer
            // was never read.
            PrinterErrorNotification error = Assert.Single(monitor.ErrorNotifications);
            Assert.Equal(("Photo C", "Paper jam", "Remove the jammed paper."), (error.Name, error.Status, error.StatusDescription));
            // Every printer from one scan carries the same Time.
            Assert.Single(monitor.Printers.Select(p => p.Time).Distinct());
        }

        [Fact]
        public void RefreshRereadsListedPrintersOnly()
        {
            WriteOffice();
            PrinterMonitor monitor = StartMonitor();
            PrinterViewModel photoB = monitor.Printers[1];
            PrinterViewModel photoC = monitor.Printers[2];
            DateTime scanned = photoB.Time;
            var changed = new System.Collections.Generic.List<string>();
            photoB.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            // The pause lets the refreshed Time differ from the one the scan set.
            Thread.Sleep(20);
            // Photo B turns to status 100 with one print fewer, Photo C loses its answer line,
            // Photo A and Photo D leave Windows' list and Photo F appears.
            StubData.Write(
                StubData.Windows("Photo B", "USB002"), StubData.Printer("USB002", Idle.Replace("Status=0", "Status=100").Replace("MediaCount=120", "MediaCount=119")),
                StubData.Windows("Photo C", "USB003"),
                StubData.Windows("Photo F", "USB007"), StubData.Printer("USB007", Idle));
            monitor.ScanPrinterInformations();

            // The refresh neither adds Photo F nor drops the printers that Windows no longer
            // lists.
            Assert.Equal(4, monitor.Printers.Count);
            // The view model that the scan made is updated in place.
            Assert.Same(photoB, monitor.Printers[1]);
            Assert.Equal(("Cover open", true, 119), (photoB.Status, photoB.IsError, photoB.MediaCount));
            Assert.True(photoB.Time > scanned);
            // PropertyChanged fires only for values that changed, and SerialNo kept its value.
            Assert.Contains("Status", changed);
            Assert.Contains("MediaCount", changed);
            Assert.DoesNotContain("SerialNo", changed);

            // A printer that stops answering keeps what was read last.
            Assert.Equal((true, "4x6"), (photoC.IsOffline, photoC.Media));
            // Photo C's jam no longer notifies once that printer reads as offline.
            Assert.Equal("Photo B", Assert.Single(monitor.ErrorNotifications).Name);
        }

        [Fact]
        public void ScanWritesALineForEachPrinterToTheMonitorLog()
        {
            StubData.Write(StubData.Windows("Photo B", "USB002"), StubData.Printer("USB002", Idle), StubData.Windows("Photo C", "USB003"));
            // The log's length before the scan, so only this scan's lines are read even when
            // earlier runs wrote to the log.
            long before = File.Exists(PrinterInfoTrace.FilePath) ? new FileInfo(PrinterInfoTrace.FilePath).Length : 0;

            PrinterMonitor monitor = StartMonitor();

            string[] lines = ReadFrom(before);
            Assert.Equal(2, lines.Length);
            // The fields after the timestamp are name, status, an empty field for this idle
            // printer, then media, count, media class, life count, serial number, matte count,
            // firmware version, colour data dpi, version and checksum.
            Assert.Equal(new[] { "Photo B", "Idle", "", "6x8", "120", "A", "5000", "S0001", "20", "1.10", "300", "C300A", "1A2B" },
                lines[0].Split('\t').Skip(1).Take(13));
            // The line starts with the printer's Time, to the second.
            Assert.StartsWith(monitor.Printers[0].Time.ToString("yyyy-MM-dd HH:mm:ss") + "\tPhoto B\t", lines[0]);
            Assert.Contains("\tPhoto C\tOffline\t", lines[1]);
        }

        private static string[] ReadFrom(long offset)
        {
            using (var stream = new FileStream(PrinterInfoTrace.FilePath, FileMode.Open, FileAccess.Read))
            using (var reader = new StreamReader(stream))
            {
                // The seek happens before the reader's first read, so its buffer starts at the
                // offset rather than at the start of the file.
                stream.Seek(offset, SeekOrigin.Begin);
                // Empty entries are dropped, so the trailing newline adds no line.
                return reader.ReadToEnd().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        [Fact]
        public void LoadFirmwareTablesNeedsBothTablesWithFullRows()
        {
            var monitor = new PrinterMonitor();
            Assert.True(monitor.LoadFirmwareTables());

            // A firmware row of four fields, without the 600 dpi version, makes the load fail.
            StubData.WithTable("FirmwareTable.csv", "A,fw.bin,1.10,C300A\n", () => Assert.False(monitor.LoadFirmwareTables()));
            // A colour data row without its checksum makes the load fail too.
            StubData.WithTable("ColorDataTable.csv", "C300A\n", () => Assert.False(monitor.LoadFirmwareTables()));

            string colorTable = Path.Combine(ApplicationModule.FirmwareUpdateDirectory, "ColorDataTable.csv");
            // The load fails with the colour data table moved away, and the finally block puts the
            // table back for later tests.
            File.Move(colorTable, colorTable + ".away");
            try
            {
                Assert.False(monitor.LoadFirmwareTables());
            }
            finally
            {
                File.Move(colorTable + ".away", colorTable);
            }
        }
    }
}
