using System.Collections.Generic;
using System.Text;
using DsMonitor.Common;
using DsMonitor.Model;

namespace DsMonitor.ViewModel
{
    /// <summary>
    /// A DS printer, read and updated through the printer library on its port.
    /// </summary>
    public class DsPrinterViewModel : PrinterViewModel
    {
        private const int BufferSize = 256;

        /// <summary>
        /// The status code of a printing printer.
        /// </summary>
        private const int StatusPrinting = 1;

        /// <summary>
        /// Status codes from this one on are errors.
        /// </summary>
        private const int StatusFirstError = 100;

        /// <summary>
        /// The code that stands for a printer the library cannot reach.
        /// </summary>
        private const int StatusOffline = -1;

        /// <summary>
        /// For each status code: the key of its texts in the [Printer] section, the status and
        /// its details.
        /// </summary>
        private static readonly Dictionary<int, string[]> StatusTexts = new Dictionary<int, string[]>()
        {
            { 0, new[] { "Idle", "Idle", "" } },
            { StatusPrinting, new[] { "Printing", "Printing", "" } },
            { 100, new[] { "CoverOpen", "Cover open", "Close the printer cover." } },
            { 101, new[] { "PaperEnd", "Paper end", "Load new paper." } },
            { 102, new[] { "RibbonEnd", "Ribbon end", "Load a new ribbon." } },
            { 103, new[] { "PaperJam", "Paper jam", "Remove the jammed paper." } },
            { 104, new[] { "RibbonError", "Ribbon error", "Take the ribbon out and load it again." } },
            { 105, new[] { "MediaMismatch", "Media mismatch", "Load paper and ribbon of the same size." } },
            { 200, new[] { "SystemError", "System error", "Turn the printer off and on again. If the error remains, call for service." } }
        };

        /// <summary>
        /// The texts of a status code that is not in StatusTexts; {0} is the code.
        /// </summary>
        private static readonly string[] UnknownStatusTexts = new[] { "Unknown", "Unknown status", "Status code {0}" };

        /// <summary>
        /// The texts of a printer that the library cannot reach.
        /// </summary>
        private static readonly string[] OfflineTexts = new[] { "Offline", "Offline", "The printer does not answer. Check its power and cable." };

        private readonly string portName;

        /// <summary>
        /// DsPrinterViewModelのコンストラクターです。
        /// </summary>
        /// <param name="portName">プリンターポート名</param>
        public DsPrinterViewModel(string portName)
        {
            this.portName = portName;
        }

        /// <summary>
        /// A printer that the library cannot reach is marked offline and keeps the values of its
        /// last read.
        /// </summary>
        public override void UpdateInformation(bool isScan)
        {
            int status;
            if (DsPrinterApi.DspGetStatus(this.portName, out status) != DsPrinterApi.ResultOk)
            {
                this.Change(info =>
                {
                    SetStatus(info, OfflineTexts, StatusOffline);
                });
                return;
            }

            this.Change(info =>
            {
                string[] texts;
                SetStatus(info, StatusTexts.TryGetValue(status, out texts) ? texts : UnknownStatusTexts, status);

                info.Media = this.GetText(DsPrinterApi.TextMediaSize);
                info.MediaCount = this.GetCount(DsPrinterApi.CountMedia);
                info.RfidMediaClass = this.GetText(DsPrinterApi.TextRfidMediaClass);
                info.LifeCount = this.GetCount(DsPrinterApi.CountLife);
                info.SerialNo = this.GetText(DsPrinterApi.TextSerialNo);
                info.MatteCount = this.GetCount(DsPrinterApi.CountMatte);
                info.FirmwareVersion = this.GetText(DsPrinterApi.TextFirmwareVersion);
                info.ColorDataDpi = this.GetCount(DsPrinterApi.CountColorDataDpi);

                bool available;
                info.ColorData300 = this.GetColorData(300, out available);
                info.IsColorData300Available = available;
                info.ColorData600 = this.GetColorData(600, out available);
                info.IsColorData600Available = available;
            });
        }

        /// <summary>
        /// Marks the printer as printing without asking it.
        /// </summary>
        public override void SetStatusToPrinting()
        {
            this.Change(info => SetStatus(info, StatusTexts[StatusPrinting], StatusPrinting));
        }

        /// <summary>
        /// Sends the firmware, then the 300 and the 600 dpi colour data; stops at the first that
        /// the printer refuses.
        /// </summary>
        public override bool UpdateFirmware(FirmwareData firmwareData)
        {
            return DsPrinterApi.DspSendFirmware(this.portName, firmwareData.Data, firmwareData.Data.Length) == DsPrinterApi.ResultOk
                && this.SendColorData(firmwareData.ColorData300)
                && this.SendColorData(firmwareData.ColorData600);
        }

        /// <summary>
        /// Sets the status texts (key, status, details) from the [Printer] section, the code in
        /// place of {0}, and the state flags that the code stands for.
        /// </summary>
        private static void SetStatus(PrinterInformation info, string[] texts, int code)
        {
            info.Status = I18nRepository.Get("Printer", texts[0], texts[1]);
            info.StatusDescription = string.Format(I18nRepository.Get("Printer", texts[0] + "Description", texts[2]), code);
            info.IsError = code >= StatusFirstError;
            info.IsPrinting = code == StatusPrinting;
            info.IsOffline = code == StatusOffline;
        }

        private bool SendColorData(ColorDataInformation colorData)
        {
            return DsPrinterApi.DspSendColorData(this.portName, colorData.Dpi, colorData.Version, colorData.Checksum, colorData.Data, colorData.Data.Length) == DsPrinterApi.ResultOk;
        }

        /// <summary>
        /// Reads a text item; null when the printer does not give it.
        /// </summary>
        private string GetText(int item)
        {
            StringBuilder buffer = new StringBuilder(BufferSize);
            return (DsPrinterApi.DspGetText(this.portName, item, buffer, BufferSize) == DsPrinterApi.ResultOk) ? buffer.ToString() : null;
        }

        /// <summary>
        /// Reads a number item; 0 when the printer does not give it.
        /// </summary>
        private int GetCount(int item)
        {
            int count;
            return (DsPrinterApi.DspGetCount(this.portName, item, out count) == DsPrinterApi.ResultOk) ? count : 0;
        }

        /// <summary>
        /// Reads the colour data of a dpi; without a version and checksum when the printer does
        /// not know them yet.
        /// </summary>
        private ColorDataInformation GetColorData(int dpi, out bool available)
        {
            StringBuilder version = new StringBuilder(BufferSize);
            StringBuilder checksum = new StringBuilder(BufferSize);
            available = DsPrinterApi.DspGetColorData(this.portName, dpi, version, checksum, BufferSize) == DsPrinterApi.ResultOk;
            return available ? new ColorDataInformation(dpi, version.ToString(), checksum.ToString()) : new ColorDataInformation(dpi);
        }
    }
}
