/*
 * Reads a UTF-8 CSV of firmware rows with at least five fields each (media class, firmware file
 * name, firmware version, ColorDataVersion_300, ColorDataVersion_600) and picks the newest row for
 * a media class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic.FileIO;

namespace DsMonitor.Model
{
    public class FirmwareTable
    {
        public FirmwareTableItem[] Items { get; private set; }

        public FirmwareTable()
        {
            Items = new FirmwareTableItem[] { };
        }

        public FirmwareTable(string path)
        {
            Load(path);
        }

        public void Load(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentException();

            List<FirmwareTableItem> items = new List<FirmwareTableItem>();
            using (TextFieldParser parser = new TextFieldParser(path, Encoding.UTF8))
            {
                parser.TextFieldType = FieldType.Delimited;
                parser.SetDelimiters(",");
                // Spaces are kept, so ' A' and 'A' count as different classes for Query's exact,
                // case-sensitive match.
                parser.TrimWhiteSpace = false;
                parser.HasFieldsEnclosedInQuotes = true;

                while (!parser.EndOfData)
                {
                    string[] fields = parser.ReadFields();
                    // Extra fields are ignored; a single short row aborts the whole load.
                    if (fields.Length < 5)
                        throw new FormatException();

                    FirmwareTableItem item = new FirmwareTableItem();
                    item.RfidMediaClass = fields[0];
                    item.FirmwareFileName = fields[1];
                    item.FirmwareVersion = fields[2];
                    item.ColorDataVersion_300 = fields[3];
                    item.ColorDataVersion_600 = fields[4];
                    items.Add(item);
                }
            }
            // Items is replaced only after the whole file has parsed, so a failed Load leaves the
            // earlier rows in place.
            this.Items = items.ToArray();
        }

        /// <summary>
        /// Returns the row with the highest FirmwareVersion for the class, or null if none matches.
        /// Versions compare with their digit runs as numbers, so "10" sorts above "9".
        /// </summary>
        public FirmwareTableItem Query(string mediaClass)
        {
            // Each digit run is left-padded to 20 digits, so '1.9' and '1.10' compare as
            // 00…01.00…09 and 00…01.00…10, and the second sorts higher as text; equal versions
            // keep file order, so the first such row wins.
            return Items.Where(item => item.RfidMediaClass == mediaClass)
                        .OrderByDescending(item => Regex.Replace(item.FirmwareVersion, @"\d+", number => number.Value.PadLeft(20, '0')))
                        .FirstOrDefault();
        }
    }
}
