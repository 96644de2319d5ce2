/*
 * Decides whether a feature is on by checking several sources in a fixed order, using the key
 * names and flag delegate held in one Feature record. IsEnabled treats the flag as a gate, then
 * lets a registry policy override GACS, and uses the default only when neither answers. Each
 * lookup catches and logs its own exceptions and reports a miss, so callers never see a throw.
 */
using System;

namespace Obrotro.Features;

public static class FeatureCheck
{
	/// <summary>
	/// Whether the new Settings UI should be shown.
	/// Priority: feature flag → HKLM/HKCU DWORD → GACS setting (root/enableNewSettingsUI) → default true.
	/// </summary>
	public static bool IsNewSettingsUIEnabled()
	{
		return IsEnabled(NewSettingsUI);
	}

	private static bool IsEnabled(Feature feature)
	{
		// A false flag ends the check at once, so policy, GACS and the default can switch a
		// flagged feature off but never switch an unflagged one on.
		if (!IsFeatureFlagEnabled(feature))
		{
			return false;
		}

		// A policy value in either hive beats GACS even when it is 0.
		if (TryGetDwordFromHklmThenHkcu(feature.GpoRegKey, feature.GpoValueName, out var gpoValue))
		{
			return gpoValue;
		}

		if (TryGetGacsFlag(feature, out var gacsValue))
		{
			return gacsValue;
		}

		return feature.DefaultWhenUnconfigured;
	}

	private static bool IsFeatureFlagEnabled(Feature feature)
	{
		try
		{
			return feature.FeatureFlag();
		}
		catch (Exception ex)
		{
			Obrotro.Diagnostics.Tracing.TraceModule<Obrotro.DesktopViewer.PrefUI.MyTraceModuleInstaller>.TraceError(
				new Obrotro.Diagnostics.Tracing.TC(119, nameof(IsFeatureFlagEnabled), "C:\\jenkins\\workspace\\e8b6cb80f3e91fc14e2261e3499adfc6\\ObrotroReceiver\\src\\Misc\\FeatureFlags\\FeatureCheck.cs"),
				$"Exception while reading the {feature.Name} feature flag: {ex.Message}");
			// A throwing flag delegate counts as off, which disables the feature entirely.
			return false;
		}
	}

	private static bool TryGetGacsFlag(Feature feature, out bool value)
	{
		value = false;
		try
		{
			LibGacsClientService.Net.GacsClientService.Init(null, string.Empty, true);
			var result = LibGacsClientService.Net.GacsClientService.SharedService().GetBoolSetting(
				feature.GacsCategory, feature.GacsSettingName, null);
			// A null or failed result counts as a miss, so the default applies rather than false.
			if (result != null && result.IsSuccess)
			{
				value = result.SettingValue.Value;
				return true;
			}

			return false;
		}
		catch (Exception ex)
		{
			Obrotro.Diagnostics.Tracing.TraceModule<Obrotro.DesktopViewer.PrefUI.MyTraceModuleInstaller>.TraceError(
				new Obrotro.Diagnostics.Tracing.TC(144, nameof(TryGetGacsFlag), "C:\\jenkins\\workspace\\e8b6cb80f3e91fc14e2261e3499adfc6\\ObrotroReceiver\\src\\Misc\\FeatureFlags\\FeatureCheck.cs"),
				$"Exception while reading GACS setting {feature.GacsCategory}\\{feature.GacsSettingName}: {ex.Message}");
			return false;
		}
	}

	private static bool TryGetDwordFromHklmThenHkcu(string subKey, string valueName, out bool value)
	{
		value = false;
		// LocalMachine comes first, so a machine policy shadows a per-user one; CurrentUser is
		// read only if the machine value is absent or reading it threw.
		foreach (var hive in new[] { Microsoft.Win32.Registry.LocalMachine, Microsoft.Win32.Registry.CurrentUser })
		{
			try
			{
				using var key = hive.OpenSubKey(subKey);
				var raw = key?.GetValue(valueName);
				if (raw == null)
				{
					continue;
				}

				// Any nonzero value enables the feature, e.g. 1 or 2 give true and 0 gives false.
				value = Convert.ToInt32(raw) != 0;
				return true;
			}
			catch (Exception ex)
			{
				Obrotro.Diagnostics.Tracing.TraceModule<Obrotro.DesktopViewer.PrefUI.MyTraceModuleInstaller>.TraceError(
					new Obrotro.Diagnostics.Tracing.TC(178, nameof(TryGetDwordFromHklmThenHkcu), "C:\\jenkins\\workspace\\e8b6cb80f3e91fc14e2261e3499adfc6\\ObrotroReceiver\\src\\Misc\\FeatureFlags\\FeatureCheck.cs"),
					$"Exception while reading {subKey}\\{valueName}: {ex.Message}");
			}
		}

		return false;
	}

	private static readonly Feature NewSettingsUI = new()
	{
		Name = "NewSettingsUI",
		FeatureFlag = () => Obrotro.FeatureFlagsWrapper.FeatureFlagHelper.isNewSettingsUIEnabled(),
		GpoRegKey = @"SOFTWARE\Policies\Obrotro\Settings",
		GpoValueName = "EnableNewSettingsUI",
		GacsCategory = "root",
		GacsSettingName = "enableNewSettingsUI",
		DefaultWhenUnconfigured = true
	};

	/// <summary>
	/// An unset FeatureFlag returns false, so a feature built without one is always disabled.
	/// </summary>
	private sealed class Feature
	{
		public string Name { get; set; } = string.Empty;
		public Func<bool> FeatureFlag { get; set; } = () => false;
		public string GpoRegKey { get; set; } = string.Empty;
		public string GpoValueName { get; set; } = string.Empty;
		public string GacsCategory { get; set; } = string.Empty;
		public string GacsSettingName { get; set; } = string.Empty;
		public bool DefaultWhenUnconfigured { get; set; }
	}
}
