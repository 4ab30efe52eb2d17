using System;

namespace DsMonitor.Model
{
    /// <summary>
    /// What one read of a printer gave; the monitor log writes it.
    /// </summary>
    public class PrinterInformation
    {
        /// <summary>
        /// Gets or sets the printer name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the time of the scan that read the printer.
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// Gets or sets the status text.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets the details of the status.
        /// </summary>
        public string StatusDescription { get; set; }

        /// <summary>
        /// Gets or sets whether the printer is in an error state.
        /// </summary>
        public bool IsError { get; set; }

        /// <summary>
        /// Gets or sets whether the printer is printing.
        /// </summary>
        public bool IsPrinting { get; set; }

        /// <summary>
        /// Gets or sets whether the printer library could not reach the printer.
        /// </summary>
        public bool IsOffline { get; set; }

        /// <summary>
        /// Gets or sets the media size.
        /// </summary>
        public string Media { get; set; }

        /// <summary>
        /// Gets or sets the number of prints left on the media.
        /// </summary>
        public int MediaCount { get; set; }

        /// <summary>
        /// Gets or sets the RFID media class of the media.
        /// </summary>
        public string RfidMediaClass { get; set; }

        /// <summary>
        /// Gets or sets the number of prints made in the printer's life.
        /// </summary>
        public int LifeCount { get; set; }

        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        public string SerialNo { get; set; }

        /// <summary>
        /// Gets or sets the number of matte prints.
        /// </summary>
        public int MatteCount { get; set; }

        /// <summary>
        /// Gets or sets the firmware version.
        /// </summary>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Gets or sets the dpi of the colour data in use (300 or 600).
        /// </summary>
        public int ColorDataDpi { get; set; }

        /// <summary>
        /// Gets or sets the 300 dpi colour data version and checksum.
        /// </summary>
        public ColorDataInformation ColorData300 { get; set; }

        /// <summary>
        /// Gets or sets the 600 dpi colour data version and checksum.
        /// </summary>
        public ColorDataInformation ColorData600 { get; set; }

        /// <summary>
        /// Gets or sets whether the printer knows its 300 dpi colour data (after printing in that mode).
        /// </summary>
        public bool IsColorData300Available { get; set; }

        /// <summary>
        /// Gets or sets whether the printer knows its 600 dpi colour data (after printing in that mode).
        /// </summary>
        public bool IsColorData600Available { get; set; }

        /// <summary>
        /// Gets or sets whether the firmware and colour data match a row of the firmware table.
        /// </summary>
        public bool IsMatchingFirmware { get; set; }

        /// <summary>
        /// Gets or sets the text that tells whether the firmware matches.
        /// </summary>
        public string FirmwareMatching { get; set; }

        /// <summary>
        /// PrinterInformationのコンストラクターです。
        /// </summary>
        public PrinterInformation()
        {
            this.ColorData300 = new ColorDataInformation(300);
            this.ColorData600 = new ColorDataInformation(600);
        }

        /// <summary>
        /// Copies the values into a new instance.
        /// </summary>
        public PrinterInformation Clone()
        {
            return (PrinterInformation)this.MemberwiseClone();
        }
    }
}
