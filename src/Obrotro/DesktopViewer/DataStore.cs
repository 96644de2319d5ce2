using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using Obrotro.DesktopViewer.Utilities;

namespace Obrotro.DesktopViewer
{
    /// <summary>
    /// The viewer's stored settings: those of one desktop (its unique id), or with a null id those
    /// of all desktops. They live in the registry, or in the config file when a path is given.
    /// Values are read when asked for; values set are written by Commit, and only by a store that
    /// was opened for writing (readOnlyAccess true: the callers that write pass true, so the flag
    /// gives read access before the write-back, and false opens the store only to read).
    /// </summary>
    internal abstract class DataStore
    {
        private readonly Dictionary<string, object> changes = new Dictionary<string, object>();
        private readonly bool writable;

        protected DataStore(bool writable)
        {
            this.writable = writable;
        }

        public static DataStore Create(string uniqueId, string configFilePath, bool readOnlyAccess)
        {
            return configFilePath == null
                ? new RegistryDataStore(uniqueId, readOnlyAccess)
                : new FileDataStore(uniqueId, configFilePath, readOnlyAccess);
        }

        public object GetSetting(string name)
        {
            return GetSetting(name, typeof(string));
        }

        /// <summary>The stored value as the given type; null when missing or not of that type.</summary>
        public object GetSetting(string name, Type type)
        {
            object raw = changes.TryGetValue(name, out object changed) ? changed : Read(name);
            if (raw == null)
            {
                return null;
            }
            string text = raw as string ?? Convert.ToString(raw, CultureInfo.InvariantCulture);
            if (type == typeof(string))
            {
                return text;
            }
            if (type == typeof(bool))
            {
                if (bool.TryParse(text, out bool flag))
                {
                    return flag;
                }
                return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number) ? number != 0 : null;
            }
            try
            {
                return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void SetSetting(string name, object value)
        {
            if (!writable)
            {
                throw new InvalidOperationException("The settings store was opened to read only: " + name);
            }
            changes[name] = value;
        }

        public void Commit()
        {
            if (writable && changes.Count > 0)
            {
                Write(changes);
            }
            changes.Clear();
        }

        protected static string ToText(object value)
        {
            return value is bool flag ? (flag ? "1" : "0") : TypeDescriptor.GetConverter(value).ConvertToInvariantString(value);
        }

        protected abstract object Read(string name);

        protected abstract void Write(IDictionary<string, object> values);
    }

    /// <summary>
    /// Settings under HKCU\Software\Obrotro\XenDesktop\DesktopViewer[\unique id], falling back to
    /// the same key under HKLM; numbers and flags are written as DWORDs, the rest as text.
    /// </summary>
    internal class RegistryDataStore : DataStore
    {
        private const string ApplicationKey = "Software\\Obrotro\\XenDesktop\\DesktopViewer";
        private readonly string subKey;

        public RegistryDataStore(string uniqueId, bool writable)
            : base(writable)
        {
            subKey = uniqueId == null ? ApplicationKey : ApplicationKey + "\\" + uniqueId;
        }

        /// <summary>The value from the first root whose subkey holds it; null when none does.</summary>
        public static object registryValueFallback(RegistryKey[] roots, string subKey, string name)
        {
            foreach (RegistryKey root in roots)
            {
                using (RegistryKey key = root.OpenSubKey(subKey.TrimEnd('\\')))
                {
                    object value = key?.GetValue(name);
                    if (value != null)
                    {
                        return value;
                    }
                }
            }
            return null;
        }

        protected override object Read(string name)
        {
            return registryValueFallback(new[] { Registry.CurrentUser, Registry.LocalMachine }, subKey, name);
        }

        protected override void Write(IDictionary<string, object> values)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(subKey))
            {
                foreach (var pair in values)
                {
                    if (pair.Value is int || pair.Value is bool)
                    {
                        key.SetValue(pair.Key, pair.Value is bool flag ? (flag ? 1 : 0) : (int)pair.Value, RegistryValueKind.DWord);
                    }
                    else
                    {
                        key.SetValue(pair.Key, ToText(pair.Value), RegistryValueKind.String);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Settings in a config file of [section] and name=value lines: a section per unique id, and
    /// [DesktopViewer] for the settings of all desktops.
    /// </summary>
    internal class FileDataStore : DataStore
    {
        private readonly string section;
        private readonly string path;

        public FileDataStore(string uniqueId, string path, bool writable)
            : base(writable)
        {
            section = uniqueId ?? "DesktopViewer";
            this.path = path;
        }

        protected override object Read(string name)
        {
            return File.Exists(path) ? new IniFile(File.ReadAllText(path)).GetValue(section, name) : null;
        }

        protected override void Write(IDictionary<string, object> values)
        {
            var lines = File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
            int start = lines.FindIndex(line => line.Trim().Equals("[" + section + "]", StringComparison.OrdinalIgnoreCase));
            if (start < 0)
            {
                lines.Add("[" + section + "]");
                start = lines.Count - 1;
            }
            int end = lines.FindIndex(start + 1, line => line.TrimStart().StartsWith("["));
            end = end < 0 ? lines.Count : end;
            foreach (var pair in values)
            {
                string line = pair.Key + "=" + ToText(pair.Value);
                int existing = lines.FindIndex(start + 1, end - start - 1, l => l.Split('=')[0].Trim().Equals(pair.Key, StringComparison.OrdinalIgnoreCase));
                if (existing >= 0)
                {
                    lines[existing] = line;
                }
                else
                {
                    lines.Insert(end++, line);
                }
            }
            File.WriteAllLines(path, lines, Encoding.UTF8);
        }
    }
}
