/*
 * Finds a key's value in one section of an INI-style file and re-reads the whole file on every
 * call. Section and key names compare ignoring case and surrounding spaces, and the first match
 * wins. The value is everything after the first '=', trimmed, so "url = a=b" gives "a=b".
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PlusWorkfowOptimaService
{
    /// <summary>
    /// Reads key=value lines under [section] headers; a missing file, section or key throws.
    /// </summary>
    class IniFile
    {
        private readonly string path;

        public IniFile(string path)
        {
            this.path = path;
        }

        public string IniSafeReadValue(string section, string key)
        {
            // Lines before any [section] header have no current section, so their keys never
            // match.
            string current = null;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                }
                else if (line.Contains("=") && string.Equals(current, section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(line.Substring(0, line.IndexOf('=')).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(line.IndexOf('=') + 1).Trim();
                }
            }
            throw new KeyNotFoundException("Brak klucza " + key + " w sekcji " + section + ": " + path);
        }
    }
}
