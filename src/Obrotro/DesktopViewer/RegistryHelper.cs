/*
 * Reads a registry value as a bool, accepting a true/false string or a DWORD of 0 or 1, and
 * returns null with a warning trace for anything else.
 */
using Obrotro.Diagnostics.Tracing;
using Microsoft.Win32;
using System;

namespace Obrotro.DesktopViewer
{

    internal static class RegistryHelper
    {
        /// <summary>
        /// Returns null without tracing for a null key, an empty name or a missing value. Strings
        /// parse ignoring case, so "True" gives true. A DWORD 2, a QWORD (read as long) or text
        /// like "yes" traces a warning and gives null.
        /// </summary>
        public static bool? ReadBool (RegistryKey key, string name)
        {
            if (key == null || name == "")
            {
                return null;
            }
            object o = key.GetValue (name, null);
            if (o == null)
            {
                return null;
            }
            TraceModule<MyTraceModuleInstaller>.AoTraceImportantInfo (new TC (), "Found setting '{0}' under registry key '{1}'", name, key.Name);

            // possibilities
            // - string containing bool -> parse
            // - REG_DWORD numbers != {0, 1} -> AoTraceImportantWarning

            bool b;
            if (o.GetType () == typeof (string) && Boolean.TryParse (o as string, out b))
            {
                return b;
            }
            else if (typeof (int).IsAssignableFrom (o.GetType ()))
            {
                int i = (int)o;
                if (i == 0 || i == 1)
                {
                    return i == 1;
                }
            }

            TraceModule<MyTraceModuleInstaller>.AoTraceImportantWarning (new TC (), "Failed to parse setting '{0}' under registry key '{1}' [value: {2}]", name, key.Name, o);
            return null;
        }
    }

}
