using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DsMonitor.Model
{
    /// <summary>
    /// A UTF-8 text file of "[Section]" lines followed by "key=value" lines; lines that start with
    /// ";" are comments.
    /// </summary>
    public class IniFile
    {
        private Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// Gets or sets the path of the file that Read reads.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Gets the value of a key in a section.
        /// </summary>
        public string this[string section, string key]
        {
            get { return this.sections[section][key]; }
        }

        /// <summary>
        /// Reads the file. The key is everything before the first "=" and the value everything
        /// after it, both without surrounding blanks; lines before the first section are ignored.
        /// </summary>
        /// <returns>false when the file cannot be read; the values read before then stay.</returns>
        public bool Read()
        {
            string[] lines;
            try
            {
                lines = File.ReadAllLines(this.FilePath, Encoding.UTF8);
            }
            catch (Exception)
            {
                return false;
            }

            var sections = new Dictionary<string, Dictionary<string, string>>();
            Dictionary<string, string> current = null;
            foreach (string rawLine in lines)
            {
                string line = rawLine.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    string name = line.Substring(1, line.Length - 2).Trim();
                    if (!sections.TryGetValue(name, out current))
                    {
                        current = new Dictionary<string, string>();
                        sections.Add(name, current);
                    }
                    continue;
                }

                int separator = line.IndexOf('=');
                if (current == null || line.StartsWith(";") || separator < 0)
                {
                    continue;
                }
                current[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
            }

            this.sections = sections;
            return true;
        }

        /// <summary>
        /// Tells whether the file has the section.
        /// </summary>
        public bool ContainSection(string section)
        {
            return this.sections.ContainsKey(section);
        }

        /// <summary>
        /// Tells whether the section of the file has the key.
        /// </summary>
        public bool ContainKey(string section, string key)
        {
            Dictionary<string, string> keys;
            return this.sections.TryGetValue(section, out keys) && keys.ContainsKey(key);
        }
    }
}
