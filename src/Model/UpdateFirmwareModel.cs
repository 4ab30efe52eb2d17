/*
 * Describes one firmware update package and reads a color data version table. FirmwareTableItem
 * builds the firmware and 300/600 dpi color data paths under
 * ApplicationModule.FirmwareUpdateDirectory, and its IsValid checks all three files on disk.
 * ColorDataTable loads a UTF-8 CSV into version and checksum pairs, and Query looks up a pair by
 * exact version text. ColorDataInformation holds one dpi's version, checksum and bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DsMonitor.Common;
using DsMonitor.View;
using Microsoft.VisualBasic.FileIO;
using DsMonitor.ViewModel;

namespace DsMonitor.Model
{
    /// <summary>
    /// ファームアップを行う時に付加情報を保持するためのクラスです。
    /// </summary>
    public class FirmwareTableItem
    {
        /// <summary>
        /// RFIDのメディアクラスを取得または設定します。
        /// </summary>
        public string RfidMediaClass { get; set; }

        /// <summary>
        /// ファームウェアのファイル名を取得または設定します。
        /// </summary>
        public string FirmwareFileName { get; set; }

        /// <summary>
        /// ファームウェアのバージョンを取得または設定します。
        /// </summary>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// 300dpiのカラーデータのバージョンを取得または設定します。
        /// </summary>
        public string ColorDataVersion_300 { get; set; }

        /// <summary>
        /// 600dpiのカラーデータのバージョンを取得または設定します。
        /// </summary>
        public string ColorDataVersion_600 { get; set; }

        /// <summary>
        /// ファームウェアのファイルパスを取得します。
        /// </summary>
        public string FirmwareFilePath
        {
            get
            {
                // The file name is added after the "Firmware\" subfolder, so a directory D and
                // file name "a.bin" give D\Firmware\a.bin. A null FirmwareFileName leaves only the
                // folder path, and File.Exists returns false for a folder.
                return Path.Combine(ApplicationModule.FirmwareUpdateDirectory, "Firmware\\" + FirmwareFileName);
            }
        }

        /// <summary>
        /// 300dpiのカラーデータのファイルパスをを取得します。
        /// </summary>
        public string ColorDataFilePath_300
        {
            get
            {
                // The version string itself is used as the file name under "ColorData\", so this
                // path changes whenever ColorDataVersion_300 changes.
                return Path.Combine(ApplicationModule.FirmwareUpdateDirectory, "ColorData\\" + ColorDataVersion_300);
            }
        }

        /// <summary>
        /// 600dpiのカラーデータのファイルパスをを取得します。
        /// </summary>
        public string ColorDataFilePath_600
        {
            get
            {
                return Path.Combine(ApplicationModule.FirmwareUpdateDirectory, "ColorData\\" + ColorDataVersion_600);
            }
        }
        /// <summary>
        /// The disk is checked again on every read, with no cached result. It returns false at the
        /// first missing file, in the order firmware, 300 dpi, then 600 dpi.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if(!File.Exists(FirmwareFilePath))
                {
                    return false;
                }
                if (!File.Exists(ColorDataFilePath_300))
                {
                    return false;
                }
                if (!File.Exists(ColorDataFilePath_600))
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// FirmwareTableのコンストラクタです。
        /// </summary>
        public FirmwareTableItem()
        {
        }
    }

    /// <summary>
    /// カラーデータのバージョン情報
    /// </summary>
    public class ColorDataTable
    {
        /// <summary>
        /// カラーデータのバージョン情報を取得します。
        /// </summary>
        public ColorDataTableItem[] Items { get; private set; }

        /// <summary>
        /// カラーデータのバージョン情報クラスのコンストラクターです。
        /// </summary>
        public ColorDataTable()
        {
            // An empty array lets Query run before any Load and return null instead of throwing.
            Items = new ColorDataTableItem[0];
        }

        /// <summary>
        /// カラーデータのバージョン情報クラスを初期化します。
        /// </summary>
        /// <param name="path">CSVファイルのパス</param>
        public ColorDataTable(string path)
        {
            Load(path);
        }

        /// <summary>
        /// カラーデータのバージョン情報クラスをCSVファイルから読み込みます。
        /// </summary>
        /// <param name="path">CSVファイルのパス</param>
        public void Load(string path)
        {
            // A null or empty path is rejected before TextFieldParser opens anything.
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException();
            }

            // Rows go into a local list and replace Items only at the end. A read or format error
            // partway through leaves the earlier Items untouched.
            var items = new List<ColorDataTableItem>();        

            using (var parser = new TextFieldParser(path, Encoding.UTF8))
            {
                parser.TextFieldType = FieldType.Delimited;
                // デリミタは","
                parser.SetDelimiters(new []{ "," });
                // Spaces are kept, and quoted fields are unwrapped. Query then compares the
                // version text exactly as it stands between the commas or quotes.
                parser.TrimWhiteSpace = false; // (注)スペースを取り除かない
                parser.HasFieldsEnclosedInQuotes = true; // (注)フィールドがダブルクォートで囲まれる
                while (!parser.EndOfData)
                {
                    // CSVファイルの一行を読み込む
                    var fields = parser.ReadFields();

                    // A row with fewer than two fields ends the whole load. Columns after the
                    // second are ignored.
                    if (fields.Length < 2)
                    {
                        throw new FormatException();
                    }

                    var item = new ColorDataTableItem();
                    item.ColorDataVersion = fields[0];
                    item.ColorDataChecksum = fields[1];

                    items.Add(item);
                }
            }

            // The new array fully replaces the old table, so reloading never merges rows.
            Items = items.ToArray();
        }

        /// <summary>
        /// CSVに記載されているカラーデータのバージョン情報を検索します。
        /// </summary>
        /// <param name="colorDataVersion">カラーデータのバージョン</param>
        /// <returns>見つかったテーブルの情報、見つかなければ、null</returns>
        public ColorDataTableItem Query(string colorDataVersion)
        {
            // The comparison is ordinal and case-sensitive. With duplicate versions the first row
            // in file order wins, and no match gives null.
            var found = from item in Items
                        where item.ColorDataVersion == colorDataVersion
                        select item;
            return found.FirstOrDefault();
        }
    }

    /// <summary>
    /// ファームアップ情報を検索して、カラーデータのバージョンを取得するためのクラスです。
    /// </summary>
    public class ColorDataInformation
    {
        /// <summary>
        /// カラーデータのDPIを取得または設定します。
        /// </summary>
        public int Dpi { get; set; }

        /// <summary>
        /// カラーデータバージョンを取得または設定します。
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// カラーデータチェックサムを取得または設定します。
        /// </summary>
        public string Checksum { get; set; }

        /// <summary>
        /// カラーデータのバイト列を取得または設定します。
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// ColorDataInformationのコンストラクターです。
        /// </summary>
        public ColorDataInformation()
        {
        }

        /// <summary>
        /// ColorDataInformationのコンストラクターです。
        /// </summary>
        public ColorDataInformation(int dpi)
        {
            // Only the dpi is set here. Version, Checksum and Data stay null until set.
            this.Dpi = dpi;
        }

        /// <summary>
        /// ColorDataInformationのコンストラクターです。
        /// </summary>
        public ColorDataInformation(int dpi, string version, string checksum)
        {
            // Data is not set by any constructor and stays null until assigned.
            this.Dpi = dpi;
            this.Version = version;
            this.Checksum = checksum;
        }
    }
} // namespace DsMonitor.Model
