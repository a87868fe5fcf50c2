using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace LvConverter
{
    public static class LvConverterUtilities
    {
        /// <summary>
        /// Reads a value from an INI file the way Windows profile functions do: section and key
        /// match case-insensitively, the value is trimmed and loses one pair of enclosing quotes.
        /// A missing file, section or key gives defaultValue.
        /// </summary>
        public static string GetIniString(string fileName, string section, string key, string defaultValue)
        {
            foreach (KeyValuePair<string, string> entry in ReadIniSection(fileName, section))
            {
                if (string.Equals(entry.Key, key, StringComparison.OrdinalIgnoreCase))
                    return entry.Value;
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns the keys of an INI section, each once; none for a missing file or section.
        /// </summary>
        public static IEnumerable<string> GetIniAllEntriesForSection(string fileName, string section)
        {
            return ReadIniSection(fileName, section).Select(entry => entry.Key).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }

        /// <summary>
        /// True when the name cannot stand in an expression as it is, i.e. it is not a letter or
        /// '_' followed by letters, digits or '_'; such a name is written in braces, "{a b}".
        /// </summary>
        public static bool HasBadCharactersInName(string name)
        {
            return !Regex.IsMatch(name, @"^[\p{L}_][\p{L}\p{Nd}_]*$");
        }

        /// <summary>
        /// Prepares a piece of an XPath string literal (DeviceData.PrepareXPathFilterValue). An
        /// XPath 1.0 literal has no escapes: it holds any character but its own quote, and the
        /// caller splits the value at apostrophes, so the piece is returned as it is. Encoding it
        /// as XML (&amp;amp;) would stop names holding '&amp;' or '&lt;' from matching.
        /// </summary>
        public static string XmlPathEncode(string value)
        {
            return value;
        }

        /// <summary>
        /// The key/value lines of the first section of that name, in file order. Lines starting
        /// with ';' are comments.
        /// </summary>
        private static List<KeyValuePair<string, string>> ReadIniSection(string fileName, string section)
        {
            var entries = new List<KeyValuePair<string, string>>();
            if (!File.Exists(fileName))
                return entries;

            bool inSection = false;
            foreach (string rawLine in File.ReadAllLines(fileName, Encoding.Default))
            {
                string line = rawLine.Trim();
                if (line.StartsWith("["))
                {
                    if (inSection)
                        break;
                    inSection = line.EndsWith("]") &&
                        string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    continue;
                }

                int equals = line.IndexOf('=');
                if (inSection && equals > 0 && !line.StartsWith(";"))
                {
                    string value = line.Substring(equals + 1).Trim();
                    if (value.Length > 1 && (value[0] == '"' || value[0] == '\'') && value[value.Length - 1] == value[0])
                        value = value.Substring(1, value.Length - 2);
                    entries.Add(new KeyValuePair<string, string>(line.Substring(0, equals).Trim(), value));
                }
            }
            return entries;
        }
    }
}
