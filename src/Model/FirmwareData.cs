namespace DsMonitor.Model
{
    /// <summary>
    /// The firmware and the 300 and 600 dpi colour data that one update sends to a printer.
    /// </summary>
    public class FirmwareData
    {
        /// <summary>
        /// Gets or sets the firmware version.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the firmware file's bytes.
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// Gets the 300 dpi colour data.
        /// </summary>
        public ColorDataInformation ColorData300 { get; private set; }

        /// <summary>
        /// Gets the 600 dpi colour data.
        /// </summary>
        public ColorDataInformation ColorData600 { get; private set; }

        /// <summary>
        /// FirmwareDataのコンストラクターです。
        /// </summary>
        public FirmwareData()
        {
            this.ColorData300 = new ColorDataInformation(300);
            this.ColorData600 = new ColorDataInformation(600);
        }

        /// <summary>
        /// Gets the colour data version for a dpi: 600 gives the 600 dpi version, any other the
        /// 300 dpi one.
        /// </summary>
        public string GetColorDataVersion(int dpi)
        {
            return (dpi == 600) ? this.ColorData600.Version : this.ColorData300.Version;
        }
    }
}
