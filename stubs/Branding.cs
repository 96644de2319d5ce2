// Stand-ins for branding (BrandingHelper, BrandingHelperUI) and the desktop lock configuration
// (DesktopLockConfigHelper). The brand name and help address are the BrandName and HelpURL values
// of HKCU\SOFTWARE\Obrotro\Branding; desktop lock is on when HKLM\SOFTWARE\Obrotro\DesktopLock
// names an existing ConfigPath.
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Obrotro.Diagnostics.Tracing;

namespace BrandingHelper
{
    public static class BrandingHelper
    {
        public static string BrandName => Value("BrandName") ?? "Desktop Viewer";

        public static string HelpURL => Value("HelpURL");

        internal static string Value(string name)
        {
            using RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Obrotro\Branding");
            return key?.GetValue(name) as string;
        }
    }
}

namespace BrandingHelperUI
{
    public static class BrandingHelperUI
    {
        public static string BrandName => BrandingHelper.BrandingHelper.BrandName;

        /// <summary>No brand artwork exists on this host; the form keeps its own look.</summary>
        public static void ApplyBranding(Form form, bool large)
        {
            TraceModule.TraceInformation("Branding {0} as {1}", form.Name, BrandName);
        }
    }
}

namespace DesktopLockConfigHelper
{
    public sealed class DesktopLockConfigHelper
    {
        public bool IsDesktopLockEnabled(out string configPath, IntPtr reserved)
        {
            using RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Obrotro\DesktopLock");
            configPath = key?.GetValue("ConfigPath") as string;
            return configPath != null && File.Exists(configPath);
        }
    }
}
