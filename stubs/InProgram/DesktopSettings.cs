// Stand-in for the settings library's DesktopSettings (Obrotro.Settings.Library): a session's
// display mode, kept as the DisplayMode value of HKCU\SOFTWARE\Obrotro\Settings\<session name>.
// Compiled into CDViewer.exe, because its DisplayMode is the program's own type.
using System;
using Microsoft.Win32;
using Obrotro.DesktopViewer;
using WFICALib;

namespace Obrotro.Settings.Library
{
    public sealed class DesktopSettings
    {
        private readonly string key;

        public DesktopSettings(uint ccmSessionId)
        {
            key = @"SOFTWARE\Obrotro\Settings\" + (SessionEngine.Find(ccmSessionId)?.SessionName ?? ccmSessionId.ToString());
        }

        public DisplayMode DisplayMode
        {
            get
            {
                using RegistryKey settings = Registry.CurrentUser.OpenSubKey(key);
                return Enum.TryParse(settings?.GetValue("DisplayMode") as string, out DisplayMode mode) ? mode : DisplayMode.AutomaticSize;
            }
            set
            {
                using RegistryKey settings = Registry.CurrentUser.CreateSubKey(key);
                settings.SetValue("DisplayMode", value.ToString());
            }
        }
    }
}
