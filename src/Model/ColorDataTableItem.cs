/*
 * Holds a color data version and checksum; an item is valid only when the checksum is neither null
 * nor empty.
 */
namespace DsMonitor.Model
{
    public class ColorDataTableItem
    {
        public string ColorDataVersion { get; set; }

        public string ColorDataChecksum { get; set; }

        public bool IsValid
        {
            get
            {
                return !string.IsNullOrEmpty(ColorDataChecksum);
            }
        }
    }
}
