// Stand-in for the client settings service (LibGacsClientService) and the feature-flag lookup
// (CtxUtils.CLI). Both read this machine's current-user registry:
//   HKCU\SOFTWARE\Obrotro\GACS\<category>  value <setting name>  (DWORD, nonzero = true)
//   HKCU\SOFTWARE\Obrotro\FeatureFlags     value <flag name>     (DWORD, nonzero = true)
using System;
using Microsoft.Win32;

namespace LibGacsClientService.Net
{
    public sealed class BoolSettingResult
    {
        public bool IsSuccess { get; internal set; }
        public bool? SettingValue { get; internal set; }
    }

    public sealed class GacsClientService
    {
        internal const string RootKey = @"SOFTWARE\Obrotro\GACS";
        private static GacsClientService shared;

        public static void Init(object owner, string storeUrl, bool readOnly)
        {
            shared ??= new GacsClientService();
        }

        public static GacsClientService SharedService()
        {
            return shared ?? throw new InvalidOperationException("GacsClientService.Init has not been called");
        }

        /// <summary>Unsuccessful when the value is missing or is no number.</summary>
        public BoolSettingResult GetBoolSetting(string category, string name, object context)
        {
            bool? value = StubRegistry.ReadBool($@"{RootKey}\{category}", name);
            return new BoolSettingResult { IsSuccess = value.HasValue, SettingValue = value };
        }
    }

    internal static class StubRegistry
    {
        public static bool? ReadBool(string subKey, string name)
        {
            using RegistryKey key = Registry.CurrentUser.OpenSubKey(subKey);
            object raw = key?.GetValue(name);
            if (raw == null || !int.TryParse(raw.ToString(), out int number))
            {
                return null;
            }
            return number != 0;
        }
    }
}

namespace LibGacsClientService
{
    using LibGacsClientService.Net;

    public static class AnalyticsSettingsHelper
    {
        public enum AnalyticsType { Telemetry }

        /// <summary>The "analytics" category's setting of the type's name; on when not configured.</summary>
        public static bool IsAnalyticsEnabled(AnalyticsType type, GacsClientService service)
        {
            BoolSettingResult result = service.GetBoolSetting("analytics", type.ToString(), null);
            return !result.IsSuccess || result.SettingValue.Value;
        }
    }
}

namespace CtxUtils.CLI
{
    using LibGacsClientService.Net;

    public static class FeatureFlagHelper
    {
        internal const string FlagsKey = @"SOFTWARE\Obrotro\FeatureFlags";

        /// <summary>Sets value from the machine's flag when one is configured; leaves it otherwise.</summary>
        public static void GetFeatureFlag(string name, ref bool value)
        {
            value = StubRegistry.ReadBool(FlagsKey, name) ?? value;
        }
    }
}

namespace FeatureFlagDotNetHelper
{
    using LibGacsClientService.Net;

    /// <summary>The flag service's answers, read from FeatureFlags values; a flag not configured is off.</summary>
    public sealed class FeatureFlagDotNetHelper
    {
        private static readonly FeatureFlagDotNetHelper helper = new FeatureFlagDotNetHelper();

        public static FeatureFlagDotNetHelper GetFeatureFlagHelper() => helper;

        public bool isConnectionStrengthIndicatorEnabled() => StubRegistry.ReadBool(CtxUtils.CLI.FeatureFlagHelper.FlagsKey, "isConnectionStrengthIndicatorEnabled") ?? false;
    }
}

namespace Obrotro.FeatureFlagsWrapper
{
    using LibGacsClientService.Net;

    public static class FeatureFlagHelper
    {
        public static bool isNewSettingsUIEnabled() => StubRegistry.ReadBool(CtxUtils.CLI.FeatureFlagHelper.FlagsKey, "isNewSettingsUIEnabled") ?? false;
    }
}
