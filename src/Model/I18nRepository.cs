/*
 * Holds one shared IniFile loaded from the resource directory for a culture, trying the full
 * culture name first, then the two-letter language, then a neutral file. Load must run before Get
 * can return localized text. Get and Contains answer from whatever was read, and Get returns the
 * caller's default when the key is absent.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Globalization;

namespace DsMonitor.Model
{
    public static class I18nRepository
    {
        private static IniFile iniFile = new IniFile();

        private const string AppName = "DsMonitor";

        public static bool Load(CultureInfo language)
        {
            string i18nFilePath = FindLanguageFile(language);
            if (String.IsNullOrEmpty(i18nFilePath))
            {
                // 存在しない場合
                return false;
            }

            // 読み込み
            iniFile.FilePath = i18nFilePath;
            // The path is assigned before reading, so it stays set even when Read fails.
            return iniFile.Read();
        }

        public static string Get(string section, string key)
        {
            return Get(section, key, string.Empty);
        }

        public static string Get(string section, string key, string defaultValue)
        {
            // The default goes through the same replacement, so a literal backslash-n in either
            // one becomes a line break; 'Line1\nLine2' comes back as two lines.
            string value = iniFile.ContainKey(section, key) ? iniFile[section, key] : defaultValue;

            // 改行文字 "\n" (文字列) を 改行文字 '\n' (文字)に置換えて返す
            return value.Replace("\\n", "\n");
        }

        public static bool Contains(string section)
        {
            return iniFile.ContainSection(section);
        }

        public static bool Contains(string section, string key)
        {
            return iniFile.ContainKey(section, key);
        }

        private static string FindLanguageFile(CultureInfo language)
        {
            string resDir = ApplicationModule.ResDirectory;
            
            if (!Directory.Exists(resDir))
            {
                // With no resource directory there is no file, and Load then returns false.
                return null;
            }
            string fileName;

            // jaJP.txt    => i18n_DsMonitor.ja-JP.txt
            fileName = GetI18nFileName(language.Name);
            // For the invariant culture Name is empty, so this first probe already checks the
            // neutral file name.
            string i18nFilePath = Path.Combine(resDir, fileName);
            if (File.Exists(i18nFilePath))
            {
                return i18nFilePath;
            }

            // ja.txt      => i18n_DsMonitor.ja.txt
            fileName = GetI18nFileName(language.TwoLetterISOLanguageName);
            i18nFilePath = Path.Combine(resDir, fileName);
            if (File.Exists(i18nFilePath))
            {
                return i18nFilePath;
            }

            // eng.txt     => i18n_DsMonitor.txt
            fileName = GetI18nFileName(null);
            i18nFilePath = Path.Combine(resDir, fileName);
            if (File.Exists(i18nFilePath))
            {
                return i18nFilePath;
            }

            return null;
        }

        private static string GetI18nFileName(string language)
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendFormat("i18n_{0}", AppName);
            
            // A null or empty language yields the neutral name without a culture part.
            if (!string.IsNullOrEmpty(language))
            {
                builder.AppendFormat(".{0}", language);
            }

            builder.Append(".txt");

            return builder.ToString();
        }
    }
}
