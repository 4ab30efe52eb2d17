/*
 * Checks four things: how DsPrinterViewModel matches a printer's firmware against table rows, when
 * a FirmwareTableItem counts as valid, which row FirmwareTable and ColorDataTable return from
 * their CSV files, and what UpdateFirmware delivers to a port. Printer answers come from the data
 * file that StubData writes, so each test writes that file before it builds a view model.
 */
using System.IO;
using DsMonitor.Model;
using DsMonitor.ViewModel;
using Xunit;

namespace DsMonitor.Tests
{
    /// <summary>
    /// The firmware check's rules and tables, and the update sent to the printer.
    /// </summary>
    public class FirmwareTests
    {
        private static FirmwareTableItem Row(string mediaClass, string firmware, string colorData300, string colorData600, string file = "fw.bin")
        {
            return new FirmwareTableItem
            {
                RfidMediaClass = mediaClass, FirmwareFileName = file, FirmwareVersion = firmware,
                ColorDataVersion_300 = colorData300, ColorDataVersion_600 = colorData600
            };
        }

        [Fact]
        public void FirmwareMatchesARowOfItsMediaClassWithTheVersionsItReports()
        {
            // The printer knows its 300 dpi colour data only: the 600 dpi version of a row is not compared.
            StubData.Write(StubData.Printer("USB001", "Status=0;RfidMediaClass=A;FirmwareVersion=1.10;ColorData300Version=C300A;ColorData300Checksum=1A2B"));
            var printer = new DsPrinterViewModel("USB001");
            printer.UpdateInformation(true);

            // A row counts only when its media class, firmware version and 300 dpi version all
            // equal the printer's. The class B row is passed over, and the class A row matches
            // even though its 600 dpi version C600X differs.
            printer.UpdateFirmwareMatching(new[] { Row("B", "1.10", "C300A", "C600A"), Row("A", "1.10", "C300A", "C600X") });
            Assert.Equal((true, "Matched"), (printer.IsMatchingFirmware, printer.FirmwareMatching));

            // Each call replaces the earlier result, so a version of 1.00 against the printer's
            // 1.10 turns both values back.
            printer.UpdateFirmwareMatching(new[] { Row("A", "1.00", "C300A", "C600A") });
            Assert.Equal((false, "Not matched"), (printer.IsMatchingFirmware, printer.FirmwareMatching));

            printer.UpdateFirmwareMatching(new[] { Row("A", "1.10", "C300B", "C600A") });
            Assert.False(printer.IsMatchingFirmware);

            printer.UpdateFirmwareMatching(new[] { Row("B", "1.10", "C300A", "C600A") });
            Assert.False(printer.IsMatchingFirmware);

            // Once it knows its 600 dpi colour data, that version is compared too.
            StubData.Write(StubData.Printer("USB001", "Status=0;RfidMediaClass=A;FirmwareVersion=1.10;ColorData300Version=C300A;ColorData300Checksum=1A2B;"
                + "ColorData600Version=C600A;ColorData600Checksum=3C4D"));
            // The printer's answer now holds a 600 dpi version too, so the C600X row that matched
            // above fails.
            printer.UpdateInformation(false);
            printer.UpdateFirmwareMatching(new[] { Row("A", "1.10", "C300A", "C600X") });
            Assert.False(printer.IsMatchingFirmware);
        }

        [Fact]
        public void TableRowIsValidOnlyWithItsFirmwareAndBothColorDataFiles()
        {
            FirmwareTableItem row = Row("A", "1.10", "C300T", "C600T", "fw-valid.bin");
            string[] files = { row.FirmwareFilePath, row.ColorDataFilePath_300, row.ColorDataFilePath_600 };
            try
            {
                // The row must still be invalid before each of the three files is created, so two
                // of the three files are not enough.
                foreach (string file in files)
                {
                    Assert.False(row.IsValid);
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.WriteAllText(file, "data");
                }
                Assert.True(row.IsValid);

                // files[1] is the 300 dpi colour data file, and removing only that file makes the
                // row invalid again.
                File.Delete(files[1]);
                Assert.False(row.IsValid);
            }
            finally
            {
                foreach (string file in files)
                {
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void FirmwareTableGivesTheHighestVersionOfTheClass()
        {
            // Rows are media class, firmware file, version, 300 dpi and 600 dpi colour data
            // versions. Class A has versions 9, 10 and 2, so expecting fw10.bin shows that
            // versions compare as numbers; as text, 9 would win.
            StubData.WithTable("FirmwareTable.csv", "A,fw9.bin,9,C1,C2\nA,fw10.bin,10,C1,C2\nB,fw11.bin,11,C1,C2\nA,fw2.bin,2,C1,C2\n", () =>
            {
                var table = new FirmwareTable(Path.Combine(ApplicationModule.FirmwareUpdateDirectory, "FirmwareTable.csv"));

                Assert.Equal("fw10.bin", table.Query("A").FirmwareFileName);
                Assert.Null(table.Query("C"));
            });
        }

        [Fact]
        public void ColorDataTableMatchesVersionsExactly()
        {
            // Rows are colour data version and checksum, and C1 appears twice.
            StubData.WithTable("ColorDataTable.csv", "C1,AAAA\nC1,BBBB\nc2,CCCC\n", () =>
            {
                var table = new ColorDataTable(Path.Combine(ApplicationModule.FirmwareUpdateDirectory, "ColorDataTable.csv"));

                // The first row for a version wins: AAAA, not BBBB.
                Assert.Equal("AAAA", table.Query("C1").ColorDataChecksum);
                // Versions compare case-sensitively and untrimmed: the c2 row does not answer C2,
                // and a leading space finds nothing.
                Assert.Null(table.Query("C2"));
                Assert.Null(table.Query(" C1"));
            });
        }

        [Fact]
        public void UpdateSendsFirmwareAndBothColorDataSetsToThePrinter()
        {
            // Each byte array holds a zero byte, so data cut short at a zero would fail the
            // comparisons below.
            var data = new FirmwareData { Version = "1.20", Data = new byte[] { 1, 2, 0, 3 } };
            data.ColorData300.Version = "C300B";
            data.ColorData300.Checksum = "5E6F";
            data.ColorData300.Data = new byte[] { 30, 0 };
            data.ColorData600.Version = "C600B";
            data.ColorData600.Checksum = "7A8B";
            data.ColorData600.Data = new byte[] { 60 };
            StubData.Write(StubData.Printer("USB008", "Status=0"), StubData.Printer("USB009", "Status=0;FailUpdate=1"));
            // What USB008 receives is expected in files named after the port in StubData.Folder,
            // one suffix per part.
            string received = Path.Combine(StubData.Folder, "USB008.");

            Assert.True(new DsPrinterViewModel("USB008").UpdateFirmware(data));

            Assert.Equal(data.Data, File.ReadAllBytes(received + "firmware"));
            Assert.Equal(data.ColorData300.Data, File.ReadAllBytes(received + "colordata300"));
            Assert.Equal(data.ColorData600.Data, File.ReadAllBytes(received + "colordata600"));
            Assert.Equal("Version=C600B;Checksum=7A8B\n", File.ReadAllText(received + "colordata600.txt"));

            // FailUpdate=1 in USB009's answer makes that update fail, and no firmware file appears
            // for the port.
            Assert.False(new DsPrinterViewModel("USB009").UpdateFirmware(data));
            Assert.False(File.Exists(Path.Combine(StubData.Folder, "USB009.firmware")));
        }
    }
}
