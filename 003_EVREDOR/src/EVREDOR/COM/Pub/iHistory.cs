using System;
using System.Collections.Generic;
using System.IO;

namespace EVREDOR.COM.Pub
{
    /// <summary>
    /// Reads sections of an INI file, and the version and licence date of this component.
    /// </summary>
    public static class iHistory
    {
        private static readonly Dictionary<string, Dictionary<string, string>> _sections =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The version of this component's own assembly.
        /// </summary>
        public static string iVersion
        {
            get { return typeof(iHistory).Assembly.GetName().Version.ToString(); }
        }

        /// <summary>
        /// Loads one section of the file, replacing what was loaded for it before. A missing file
        /// or section loads as empty.
        /// </summary>
        public static void ReadIniFile(string path, string section)
        {
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string current = null;
            foreach (string raw in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
            {
                string line = raw.Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                }
                else if (equals > 0 && !line.StartsWith(";") && string.Equals(current, section, StringComparison.OrdinalIgnoreCase))
                {
                    values[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                }
            }
            _sections[section] = values;
        }

        /// <summary>
        /// A key of a loaded section; empty where the section or the key is missing.
        /// </summary>
        public static string IniReadValue(string section, string key)
        {
            Dictionary<string, string> values;
            string value;
            if (_sections.TryGetValue(section, out values) && values.TryGetValue(key, out value))
            {
                return value;
            }
            return string.Empty;
        }

        /// <summary>
        /// The date up to which builds are licensed. No licence is installed with this component,
        /// so no build date is covered.
        /// </summary>
        public static DateTime GetLicense()
        {
            return DateTime.MinValue;
        }
    }
}
