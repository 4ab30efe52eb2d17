using System;
using System.Linq;
using System.Reflection;
using DsMonitor.Model;

namespace DsMonitor.ViewModel
{
    /// <summary>
    /// A printer in the monitor's list. The values of its last read are kept in one
    /// PrinterInformation; every change that a read or the monitor makes raises PropertyChanged
    /// for the values it changed.
    /// </summary>
    public abstract class PrinterViewModel : ViewModelBase
    {
        private PrinterInformation information = new PrinterInformation();

        /// <summary>
        /// Gets what the last read gave, for the monitor log.
        /// </summary>
        public PrinterInformation PrinterInformation
        {
            get { return this.information; }
        }

        /// <summary>
        /// Gets or sets the printer name.
        /// </summary>
        public string Name
        {
            get { return this.information.Name; }
            set { this.Change(info => info.Name = value); }
        }

        /// <summary>
        /// Gets or sets the time of the scan that read the printer.
        /// </summary>
        public DateTime Time
        {
            get { return this.information.Time; }
            set { this.Change(info => info.Time = value); }
        }

        /// <summary>
        /// Gets the status text.
        /// </summary>
        public string Status
        {
            get { return this.information.Status; }
        }

        /// <summary>
        /// Gets the details of the status.
        /// </summary>
        public string StatusDescription
        {
            get { return this.information.StatusDescription; }
        }

        /// <summary>
        /// Gets whether the printer is in an error state.
        /// </summary>
        public bool IsError
        {
            get { return this.information.IsError; }
        }

        /// <summary>
        /// Gets whether the printer is printing.
        /// </summary>
        public bool IsPrinting
        {
            get { return this.information.IsPrinting; }
        }

        /// <summary>
        /// Gets whether the printer library could not reach the printer.
        /// </summary>
        public bool IsOffline
        {
            get { return this.information.IsOffline; }
        }

        /// <summary>
        /// Gets the media size.
        /// </summary>
        public string Media
        {
            get { return this.information.Media; }
        }

        /// <summary>
        /// Gets the number of prints left on the media.
        /// </summary>
        public int MediaCount
        {
            get { return this.information.MediaCount; }
        }

        /// <summary>
        /// Gets the RFID media class of the media.
        /// </summary>
        public string RfidMediaClass
        {
            get { return this.information.RfidMediaClass; }
        }

        /// <summary>
        /// Gets the number of prints made in the printer's life.
        /// </summary>
        public int LifeCount
        {
            get { return this.information.LifeCount; }
        }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        public string SerialNo
        {
            get { return this.information.SerialNo; }
        }

        /// <summary>
        /// Gets the number of matte prints.
        /// </summary>
        public int MatteCount
        {
            get { return this.information.MatteCount; }
        }

        /// <summary>
        /// Gets the firmware version.
        /// </summary>
        public string FirmwareVersion
        {
            get { return this.information.FirmwareVersion; }
        }

        /// <summary>
        /// Gets the 300 dpi colour data version and checksum.
        /// </summary>
        public ColorDataInformation ColorData300
        {
            get { return this.information.ColorData300; }
        }

        /// <summary>
        /// Gets the 600 dpi colour data version and checksum.
        /// </summary>
        public ColorDataInformation ColorData600
        {
            get { return this.information.ColorData600; }
        }

        /// <summary>
        /// Gets whether the printer knows its 300 dpi colour data.
        /// </summary>
        public bool IsColorData300Available
        {
            get { return this.information.IsColorData300Available; }
        }

        /// <summary>
        /// Gets whether the printer knows its 600 dpi colour data.
        /// </summary>
        public bool IsColorData600Available
        {
            get { return this.information.IsColorData600Available; }
        }

        /// <summary>
        /// Gets whether the firmware and colour data match the firmware table.
        /// </summary>
        public bool IsMatchingFirmware
        {
            get { return this.information.IsMatchingFirmware; }
        }

        /// <summary>
        /// Gets the text that tells whether the firmware matches.
        /// </summary>
        public string FirmwareMatching
        {
            get { return this.information.FirmwareMatching; }
        }

        /// <summary>
        /// Reads everything from the printer again: status, counters, firmware and colour data,
        /// which a firmware update changes too.
        /// </summary>
        /// <param name="isScan">true when a scan has just listed the printer, false when a
        /// refresh reads a listed one again.</param>
        public abstract void UpdateInformation(bool isScan);

        /// <summary>
        /// Marks the printer as printing without asking it (its queue has jobs).
        /// </summary>
        public abstract void SetStatusToPrinting();

        /// <summary>
        /// Sends the firmware and both colour data sets to the printer; runs on a worker thread.
        /// </summary>
        /// <returns>true only when the printer accepted all of them.</returns>
        public abstract bool UpdateFirmware(FirmwareData firmwareData);

        /// <summary>
        /// Gets the dpi of the colour data in use, as last read.
        /// </summary>
        public int GetCurrentColorDataDpi()
        {
            return this.information.ColorDataDpi;
        }

        /// <summary>
        /// Gets the colour data version for a dpi, as last read: 600 gives the 600 dpi version,
        /// any other the 300 dpi one.
        /// </summary>
        public string GetColorDataVersion(int dpi)
        {
            return ((dpi == 600) ? this.ColorData600 : this.ColorData300).Version;
        }

        /// <summary>
        /// The firmware matches when a row of the printer's RFID media class has its firmware
        /// version and each colour data version that the printer reports.
        /// </summary>
        public void UpdateFirmwareMatching(FirmwareTableItem[] items)
        {
            bool matching = items.Any(item => item.RfidMediaClass == this.RfidMediaClass
                && item.FirmwareVersion == this.FirmwareVersion
                && (!this.IsColorData300Available || item.ColorDataVersion_300 == this.ColorData300.Version)
                && (!this.IsColorData600Available || item.ColorDataVersion_600 == this.ColorData600.Version));

            this.Change(info =>
            {
                info.IsMatchingFirmware = matching;
                info.FirmwareMatching = matching
                    ? I18nRepository.Get("Printer", "FirmwareMatched", "Matched")
                    : I18nRepository.Get("Printer", "FirmwareNotMatched", "Not matched");
            });
        }

        /// <summary>
        /// Applies a change to a copy of the values, keeps the copy and raises PropertyChanged for
        /// each value that differs.
        /// </summary>
        protected void Change(Action<PrinterInformation> change)
        {
            PrinterInformation old = this.information;
            PrinterInformation information = old.Clone();
            change(information);
            this.information = information;

            foreach (PropertyInfo property in typeof(PrinterInformation).GetProperties())
            {
                if (!object.Equals(property.GetValue(old, null), property.GetValue(information, null)))
                {
                    this.OnPropertyChanged(property.Name);
                }
            }
        }
    }
}
