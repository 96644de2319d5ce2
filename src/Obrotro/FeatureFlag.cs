using System;
using LibGacsClientService.Net;

namespace Obrotro
{
    public static class FeatureFlag
    {
        /// <summary>
        /// A released feature's flag: the settings service's value for its category and name
        /// when one is configured, else the flag service's answer.
        /// </summary>
        public class Production
        {
            private readonly string category;
            private readonly string name;
            private readonly Func<bool> flag;

            public Production(string category, string name, Func<bool> flag)
            {
                this.category = category;
                this.name = name;
                this.flag = flag;
            }

            public bool IsEnabled
            {
                get
                {
                    GacsClientService.Init(null, string.Empty, true);
                    BoolSettingResult setting = GacsClientService.SharedService().GetBoolSetting(category, name, null);
                    return setting.IsSuccess ? setting.SettingValue.Value : flag();
                }
            }
        }
    }
}
