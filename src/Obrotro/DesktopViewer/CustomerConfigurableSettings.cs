using System.Collections.Generic;
using LibGacsClientService.Net;
using Microsoft.Win32;

namespace Obrotro.DesktopViewer
{
    /// <summary>
    /// Options a customer can switch off, such as the toolbar's buttons. An option is read from
    /// the DWORD or "true"/"false" value of its name under
    /// Software\Obrotro\XenDesktop\DesktopViewer\&lt;key name&gt; (HKLM before HKCU), then from the
    /// settings service's category, else it takes the default.
    /// </summary>
    internal class CustomerConfigurableSettings
    {
        private readonly bool enabledByDefault;
        private readonly string registryKey;
        private readonly string settingsCategory;

        public CustomerConfigurableSettings(bool enabledByDefault, string registryKeyName, IEnumerable<string> optionNames, string settingsCategory)
        {
            this.enabledByDefault = enabledByDefault;
            registryKey = "Software\\Obrotro\\XenDesktop\\DesktopViewer\\" + registryKeyName;
            this.settingsCategory = settingsCategory;
        }

        public bool IsOptionEnabled(string name)
        {
            foreach (RegistryKey root in new[] { Registry.LocalMachine, Registry.CurrentUser })
            {
                using (RegistryKey key = root.OpenSubKey(registryKey))
                {
                    bool? value = RegistryHelper.ReadBool(key, name);
                    if (value.HasValue)
                    {
                        return value.Value;
                    }
                }
            }
            GacsClientService.Init(null, string.Empty, true);
            BoolSettingResult setting = GacsClientService.SharedService().GetBoolSetting(settingsCategory, name, null);
            return setting.IsSuccess ? setting.SettingValue.Value : enabledByDefault;
        }
    }
}
