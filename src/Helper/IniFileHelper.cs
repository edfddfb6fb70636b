using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace HelperLib
{
    /// <summary>
    /// Reads and writes one INI file (Set.ini in the data folder). The file is UTF-16 with a
    /// byte-order mark, as CLanguage writes it; a file without a mark is read as UTF-8. Section
    /// and key names are matched without regard to case. Each call reads the file afresh.
    /// </summary>
    public class IniFileHelper
    {
        private readonly string path;
        private readonly object fileLock = new object();

        public IniFileHelper(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// The value of key in section, or "" when either is missing.
        /// </summary>
        public string IniReadValue(string section, string key)
        {
            lock (fileLock)
            {
                List<string> lines = ReadLines();
                int index = FindKey(lines, section, key);
                if (index < 0)
                {
                    return string.Empty;
                }
                string line = lines[index];
                return line.Substring(line.IndexOf('=') + 1).Trim();
            }
        }

        /// <summary>
        /// The value as a number, or def when it is missing or no number.
        /// </summary>
        public int IniReadInt(string section, string key, int def)
        {
            int value;
            return int.TryParse(IniReadValue(section, key), out value) ? value : def;
        }

        /// <summary>
        /// Sets key in section, adding the key or the section when missing.
        /// </summary>
        public void IniWriteInt(string section, string key, int value)
        {
            IniWriteValue(section, key, value.ToString());
        }

        private void IniWriteValue(string section, string key, string value)
        {
            lock (fileLock)
            {
                List<string> lines = ReadLines();
                int index = FindKey(lines, section, key);
                string entry = key + "=" + value;
                if (index >= 0)
                {
                    lines[index] = entry;
                }
                else
                {
                    int sectionIndex = FindSection(lines, section);
                    if (sectionIndex < 0)
                    {
                        lines.Add("[" + section + "]");
                        lines.Add(entry);
                    }
                    else
                    {
                        // After the last line of the section that is not blank.
                        int insertAt = sectionIndex + 1;
                        for (int i = sectionIndex + 1; i < lines.Count && !IsSection(lines[i]); i++)
                        {
                            if (lines[i].Trim().Length > 0)
                            {
                                insertAt = i + 1;
                            }
                        }
                        lines.Insert(insertAt, entry);
                    }
                }
                string dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                File.WriteAllText(path, string.Join("\r\n", lines) + "\r\n", Encoding.Unicode);
            }
        }

        private List<string> ReadLines()
        {
            if (!File.Exists(path))
            {
                return new List<string>();
            }
            // The byte-order mark, when present, picks the encoding; UTF-8 otherwise.
            string text = File.ReadAllText(path, Encoding.UTF8).Replace("\r\n", "\n").TrimEnd('\n');
            return text.Length == 0 ? new List<string>() : new List<string>(text.Split('\n'));
        }

        private static bool IsSection(string line)
        {
            string t = line.Trim();
            return t.StartsWith("[") && t.EndsWith("]");
        }

        private static int FindSection(List<string> lines, string section)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                if (IsSection(lines[i]) && string.Equals(lines[i].Trim().Trim('[', ']').Trim(), section, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        private static int FindKey(List<string> lines, string section, string key)
        {
            int sectionIndex = FindSection(lines, section);
            if (sectionIndex < 0)
            {
                return -1;
            }
            for (int i = sectionIndex + 1; i < lines.Count && !IsSection(lines[i]); i++)
            {
                string t = lines[i].TrimStart();
                int eq = t.IndexOf('=');
                if (eq > 0 && !t.StartsWith(";") && string.Equals(t.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
