using System;
using System.Collections.Generic;
using System.IO;

namespace Obrotro.DesktopViewer.Utilities
{
    /// <summary>
    /// A launch file's sections and keys. Names match in any case; a repeated key keeps its last
    /// value, and lines outside a section or without '=' are skipped.
    /// </summary>
    internal class IniFile
    {
        private readonly Dictionary<string, Dictionary<string, string>> sections =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public IniFile(string content)
        {
            Dictionary<string, string> section = null;
            using (var reader = new StringReader(content ?? string.Empty))
            {
                for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    line = line.Trim();
                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        string name = line.Substring(1, line.Length - 2).Trim();
                        if (!sections.TryGetValue(name, out section))
                        {
                            section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                            sections.Add(name, section);
                        }
                    }
                    else if (section != null && line.IndexOf('=') > 0 && !line.StartsWith(";"))
                    {
                        int equals = line.IndexOf('=');
                        section[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                    }
                }
            }
        }

        /// <summary>The keys of a section in file order; none for a missing section.</summary>
        public IEnumerable<string> GetSectionKeys(string section)
        {
            return sections.TryGetValue(section, out var keys) ? keys.Keys : Array.Empty<string>();
        }

        /// <summary>Null when the section or key is missing.</summary>
        public string GetValue(string section, string key)
        {
            return sections.TryGetValue(section, out var keys) && keys.TryGetValue(key, out var value) ? value : null;
        }

        /// <summary>"On", "True", "Yes" or a nonzero number are true; anything else, or nothing, is false.</summary>
        public bool GetBoolValue(string section, string key)
        {
            string value = GetValue(section, key);
            if (value == null)
            {
                return false;
            }
            return value.Equals("on", StringComparison.OrdinalIgnoreCase)
                || value.Equals("true", StringComparison.OrdinalIgnoreCase)
                || value.Equals("yes", StringComparison.OrdinalIgnoreCase)
                || (int.TryParse(value, out int number) && number != 0);
        }
    }
}
