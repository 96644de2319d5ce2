/*
 * Loads the viewer's global preferences once, when the object is built, and exposes each one as a
 * property that returns a fixed default when no value is stored. The preferences come from a data
 * store whose backing file path is read from a registry value, looked up under the current user
 * before the local machine. Each setter stores the new value in its field and then calls
 * UpdateDataStore, which reopens the store under a lock and writes back every field that holds a
 * value, not just the changed one. A separate lock-mode flag is read from a local-machine registry
 * value and cleared when IsAdmin reports an administrator.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Obrotro;
using Obrotro.Diagnostics.Tracing;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using Obrotro.DesktopViewer.Native;

namespace Obrotro.DesktopViewer
{
    class GlobalSettings
    {
        /* Used to lock the access to the shared file between the different windows, */
        private static readonly object globalConfigFileLock = new object();
        /// <summary>
        /// Used in place of the static lock when no shared file path is configured, so in that case
        /// each instance locks only against itself.
        /// </summary>
        private readonly object dummyLock = new Object();

        /// <summary>
        /// Null when the registry value is missing or empty, and DataStore.Create then receives
        /// null as its path.
        /// </summary>
        private readonly string globalConfigFilePath;

        private const string DISABLE_DIMMING_SETTING = "DisableDimming";
        private const string THUMBNAIL_INTERVAL_MS_SETTING = "ThumbnailIntervalMS";
        private const string DISABLE_DISCONNECT_WARNING = "DisableDisconnectWarning";
        private const string DISABLE_ICO_FOCUS_FIX = "DisableICOFocusFix";
        private const string EXTEND_CONNECT_SCREEN_MS = "ExtendConnectScreenMS";
        private const string RESIZE_OVERLAY_TIME_MS = "ResizeOverlayTimeMS";
        private const string PREVENT_CGP_WARNINGS = "PreventCgpWarnings";
        private const string HELP_BUTTON_URL = "HelpButtonURL";
        internal static string FORCE_FULLSCREEN_STARTUP = "ForceFullscreen";
        private const string SHOW_TOOLBAR_ON_HOVER = "ShowToolbarOnHover";
        internal static string ALWAYS_USE_ALL_MONITORS_FOR_MAXIMIZE = "UseAllMonitorsWhenMaximizing";
        private const string PREVENT_ALWAYS_ON_TOP_WINDOW_POPOVER = "PreventAlwaysOnTopWindowPopover";
        /// <summary>
        /// A registry value name, not a store setting: the constructor reads it to find the shared
        /// configuration file.
        /// </summary>
        private const string GLOBAL_CONFIG_FILE_PATH = "GlobalConfigFilePath";

        public class FeatureFlags
        {
            public static FeatureFlagDotNetHelper.FeatureFlagDotNetHelper featureFlagHelper = FeatureFlagDotNetHelper.FeatureFlagDotNetHelper.GetFeatureFlagHelper();
            public static FeatureFlag.Production ConnectionStrengthIndicator = new FeatureFlag.Production("Toolbar", "Connection", featureFlagHelper.isConnectionStrengthIndicatorEnabled);
            /// <summary>
            /// Its value delegate always returns false, so this flag's callback always reports it
            /// as off.
            /// </summary>
            public static FeatureFlag.Production ConnectionStrengthIndicatorNotification = new FeatureFlag.Production("Desktop Viewer", "EnableConnectionStrengthIndicatorNotification", NoLDFlag_DisabledByDefault);
        }
        private static bool NoLDFlag_DisabledByDefault()
        {
            return false;
        }

        /// <summary>
        /// These nullable fields stay null when nothing is stored, so the getters can supply
        /// defaults and UpdateDataStore can skip unset entries.
        /// </summary>
        private bool? _DisplayDimmingDisabled;
        private int? _ThumbnailIntervalMS;
        private bool? _DisableDisconnectWarning;
        private bool? _DisableICOFocusFix;
        private int? _ExtendConnectScreenMS;
        private bool? _PreventCgpWarnings;
        private string _HelpButtonURL;
        private int? _ResizeOverlayTimeMS;
        private bool? _ShowToolbarOnHover;
        /// <summary>
        /// These are the stored values for PreventAlwaysOnTopWindowPopover, and 0 is also what the
        /// getter returns when the value is unset.
        /// </summary>
        public const int PREVENT_ALWAYS_ON_TOP_WINDOW_POPOVER_VALUE_DISABLED = 0;
        public const int PREVENT_ALWAYS_ON_TOP_WINDOW_POPOVER_VALUE_ENABLED_ON_WIN7 = 1; // Windows 7 only. No longer supported.
        public const int PREVENT_ALWAYS_ON_TOP_WINDOW_POPOVER_VALUE_ENABLED = 2;
        private int? _PreventAlwaysOnTopWindowPopover;

        private bool? _DesktopLockMode;
        /// <summary>
        /// This is a constant false, so LeftAlignSessions always returns false.
        /// </summary>
        private const bool leftAlignSessions = false;

        public GlobalSettings()
        {
            RegistryKey[] registryRoots = {
                Registry.CurrentUser,
                Registry.LocalMachine,
            };

            // Looks up the same subkey and value name in each root in order, HKCU first and then
            // HKLM.
            globalConfigFilePath = (string)RegistryDataStore.registryValueFallback(registryRoots, "Software\\Obrotro\\XenDesktop\\DesktopViewer\\", GLOBAL_CONFIG_FILE_PATH);

            // An empty string becomes null, so an empty registry value is treated the same as a
            // missing one.
            if ((globalConfigFilePath != null) && (globalConfigFilePath.Length == 0))
            {
                globalConfigFilePath = null;
            }

            // The casts to nullable types let a null result leave a field unset, and the property
            // getters later replace it with their defaults.
            DataStore store = DataStore.Create(null, globalConfigFilePath, readOnlyAccess: false);

            _DisplayDimmingDisabled = (bool?)store.GetSetting(DISABLE_DIMMING_SETTING, typeof(bool));
            _ThumbnailIntervalMS = (int?)store.GetSetting(THUMBNAIL_INTERVAL_MS_SETTING, typeof(int));
            _DisableDisconnectWarning = (bool?)store.GetSetting(DISABLE_DISCONNECT_WARNING, typeof(bool));
            _DisableICOFocusFix = (bool?)store.GetSetting(DISABLE_ICO_FOCUS_FIX, typeof(bool));
            _ExtendConnectScreenMS = (int?)store.GetSetting(EXTEND_CONNECT_SCREEN_MS, typeof(int));
            _PreventCgpWarnings = (bool?)store.GetSetting(PREVENT_CGP_WARNINGS, typeof(bool));
            _HelpButtonURL = (string)store.GetSetting(HELP_BUTTON_URL);
            _ResizeOverlayTimeMS = (int?)store.GetSetting(RESIZE_OVERLAY_TIME_MS, typeof(int));
            _ShowToolbarOnHover = (bool?)store.GetSetting(SHOW_TOOLBAR_ON_HOVER, typeof(bool));
            _PreventAlwaysOnTopWindowPopover = (int?)store.GetSetting(PREVENT_ALWAYS_ON_TOP_WINDOW_POPOVER, typeof(int));
            // Starts as false, so lock mode stays off when the registry key is absent.
            _DesktopLockMode = false;
            //Check whether HKLM\SOFTWARE\Obrotro\XenDesktop has value FSOMode
            using (RegistryKey xenRegKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Obrotro\Xendesktop"))
            {
                if (xenRegKey != null)
                {
                    // GetValue falls back to 0 when FSOMode is absent, and 0 > 0 is false; any
                    // value above zero, for example 1, turns lock mode on.
                    _DesktopLockMode = int.Parse(xenRegKey.GetValue("FSOMode", 0).ToString()) > 0;
                    //Override locked mode when registry is set to FSO=1(to ensure that maximised behaviour in secure desktop) and user is an admin in the secure desktop.
                    if (_DesktopLockMode == true && IsAdmin())
                    {
                        _DesktopLockMode = false;
                    }
                }
            }

            // These two keep a nullable type in their public properties, so callers can tell an
            // unset value from false; they are never written back to the store.
            ForceFullScreenStartup = (bool?)store.GetSetting(FORCE_FULLSCREEN_STARTUP, typeof(bool));
            AlwaysUseAllMonitorsForMaximize = (bool?)store.GetSetting(ALWAYS_USE_ALL_MONITORS_FOR_MAXIMIZE, typeof(bool));
            store.Commit();

            Toolbar = new CustomerConfigurableSettings(true, "Toolbar", ToolbarOptionNames.GetAll(), "Toolbar");
        }

        /// <summary>
        /// Rewrites every field that holds a value, so any setter also pushes back the values
        /// loaded at construction; fields that are still null are left untouched in the store.
        /// </summary>
        private void UpdateDataStore()
        {
            // Instances that share a configured file serialize on the static lock. With no file
            // path, each instance uses its own dummyLock, so different instances do not block one
            // another.
            lock (globalConfigFilePath != null ? globalConfigFileLock : dummyLock)
            {
                DataStore store = DataStore.Create(null, globalConfigFilePath, readOnlyAccess: true); // We read incase another process has changed something
                if (_DisplayDimmingDisabled != null)
                    store.SetSetting(DISABLE_DIMMING_SETTING, (bool)_DisplayDimmingDisabled);

                if (_ThumbnailIntervalMS != null)
                    store.SetSetting(THUMBNAIL_INTERVAL_MS_SETTING, (int)_ThumbnailIntervalMS);

                if (_DisableDisconnectWarning != null)
                    store.SetSetting(DISABLE_DISCONNECT_WARNING, (bool)_DisableDisconnectWarning);

                if (_DisableICOFocusFix != null)
                    store.SetSetting(DISABLE_ICO_FOCUS_FIX, (bool)_DisableICOFocusFix);

                if (_ExtendConnectScreenMS != null)
                    store.SetSetting(EXTEND_CONNECT_SCREEN_MS, (int)_ExtendConnectScreenMS);

                if (_PreventCgpWarnings != null)
                    store.SetSetting(PREVENT_CGP_WARNINGS, (bool)_PreventCgpWarnings);

                if (_HelpButtonURL != null)
                    store.SetSetting(HELP_BUTTON_URL, _HelpButtonURL);

                if (_ResizeOverlayTimeMS != null)
                    store.SetSetting(RESIZE_OVERLAY_TIME_MS, (int)_ResizeOverlayTimeMS);

                if (_ShowToolbarOnHover != null)
                    store.SetSetting(SHOW_TOOLBAR_ON_HOVER, (bool)_ShowToolbarOnHover);

                if (_PreventAlwaysOnTopWindowPopover != null)
                    store.SetSetting(PREVENT_ALWAYS_ON_TOP_WINDOW_POPOVER, (int)_PreventAlwaysOnTopWindowPopover);

                // Committing inside the lock keeps another window's write from landing between
                // this open and this commit.
                store.Commit();
            }
        }

        public bool DisplayDimmingDisabled
        {
            get
            {
                // When unset, dimming counts as disabled.
                return _DisplayDimmingDisabled ?? true;
            }
            set
            {
                // Every setter follows the same order: trace, assign the field, then persist. The
                // field is assigned before UpdateDataStore so that the write includes the new
                // value.
                TraceModule<MyTraceModuleInstaller>.TraceInformation(TC.GenerateForMethod(), "GlobalSetting: DisplayDimmingDisabled.Set: Entry. value: {0}.", value.ToString());
                _DisplayDimmingDisabled = value;
                UpdateDataStore();
            }
        }

        public int ThumbnailIntervalMS
        {
            get
            {
                // Defaults to 7000 ms when unset.
                return _ThumbnailIntervalMS ?? 7000;
            }
            set
            {
                TraceModule<MyTraceModuleInstaller>.TraceInformation(TC.GenerateForMethod(), "GlobalSetting: ThumbnailIntervalMS.Set: Entry. value: {0}.", value.ToString());
                _ThumbnailIntervalMS = value;
                UpdateDataStore();
            }
        }

        public bool DisableDisconnectWarning
        {
            get
            {
                return _DisableDisconnectWarning ?? false;
            }
            set
            {
                TraceModule<MyTraceModuleInstaller>.TraceInformation(TC.GenerateForMethod(), "GlobalSetting: DisableDisconnectWarning.Set: Entry. value: {0}.", value.ToString());
                _DisableDisconnectWarning = value;
                UpdateDataStore();
            }
        }

        public bool DisableICOFocusFix
        {
            get
            {
                // Defaults to true when unset, unlike most of the other flags.
                return _DisableICOFocusFix ?? true;
            }
            set
            {
                TraceModule<MyTraceModuleInstaller>.TraceInformation(TC.GenerateForMethod(), "GlobalSetting: DisableICOFocusFix.Set: Entry. value: {0}.", value.ToString());
                _DisableICOFocusFix = value;
                UpdateDataStore();
            }
        }

        public int ExtendConnectScreenMS
        {
            get
            {
                // With no stored value, the connect screen is not extended.
                return _ExtendConnectScreenMS ?? 0;
            }
            set
            {
                TraceModule<MyTraceModuleInstaller>.TraceInformation(TC.GenerateForMethod(), "GlobalSetting: ExtendConnectScreenMS.Set: Entry. value: {0}.", value.ToString());
                _ExtendConnectScreenMS = value;
                UpdateDataStore();
            }
        }

        public bool PreventCgpWarnings
        {
            get
            {
                return _PreventCgpWarnings ?? false;
            }
            set
            {
                TraceModule<MyTraceModuleInstaller>.TraceInformation(TC.GenerateForMethod(), "GlobalSetting: PreventCgpWarnings.Set: Entry. value: {0}.", value.ToString());
                _PreventCgpWarnings = value;
                UpdateDataStore();
            }
        }

        public string HelpButtonURL
        {
            get
            {
                // Falls back to a built-in help address when no URL was stored.
                return _HelpButtonURL ?? "http://support.vendor.example/proddocs/topic/receiver/online-plugin-wrapper.html";
            }
            set
            {
                TraceModule<MyTraceModuleInstaller>.TraceInformation(TC.GenerateForMethod(), "GlobalSetting: HelpButtonURL.Set: Entry. value: {0}.", value.ToString());
                _HelpButtonURL = value;
                UpdateDataStore();
            }
        }

        public int ResizeOverlayTimeMS
        {
            get
            {
                // Defaults to 2000 ms when unset.
                return _ResizeOverlayTimeMS ?? 2000;
            }
            set
            {
                TraceModule<MyTraceModuleInstaller>.TraceInformation(TC.GenerateForMethod(), "GlobalSetting: ResizeOverlayTimeMS.Set: Entry. value: {0}.", value.ToString());
                _ResizeOverlayTimeMS = value;
                UpdateDataStore();
            }
        }

        public bool ShowToolbarOnHover
        {
            get
            {
                return _ShowToolbarOnHover ?? false;
            }
            set
            {
                TraceModule<MyTraceModuleInstaller>.TraceInformation(TC.GenerateForMethod(), "GlobalSetting: ShowToolbarOnHover.Set: Entry. value: {0}.", value.ToString());
                _ShowToolbarOnHover = value;
                UpdateDataStore();
            }
        }

        public int PreventAlwaysOnTopWindowPopover
        {
            get
            {
                return _PreventAlwaysOnTopWindowPopover ?? PREVENT_ALWAYS_ON_TOP_WINDOW_POPOVER_VALUE_DISABLED;
            }
            set
            {
                TraceModule<MyTraceModuleInstaller>.TraceInformation(TC.GenerateForMethod(), "GlobalSetting: PreventAlwaysOnTopWindowPopover.Set: Entry. value: {0}.", value.ToString());
                _PreventAlwaysOnTopWindowPopover = value;
                UpdateDataStore();
            }
        }

        /// <summary>
        /// This property is read-only: it is set only in the constructor from the registry and
        /// never saved to the store.
        /// </summary>
        public bool DesktopLockMode
        {
            get
            {
                return _DesktopLockMode ?? false;
            }
        }

        public bool? ForceFullScreenStartup { get; private set; }

        public bool? AlwaysUseAllMonitorsForMaximize { get; private set; }

        public CustomerConfigurableSettings Toolbar { get; private set; }

        public bool LeftAlignSessions
        {
            get
            {
                return leftAlignSessions;
            }
        }

        /// <summary>
        /// Returns true at once when the current Windows identity is in the built-in Administrators
        /// role. Otherwise, on NT version 6 and later, it reads the token's elevation type. Throws
        /// InvalidOperationException when the identity or the token information cannot be obtained.
        /// </summary>
        public static bool IsAdmin()
        {
            // http://stackoverflow.com/questions/11660184/c-sharp-check-if-run-as-administrator

            var identity = System.Security.Principal.WindowsIdentity.GetCurrent();
            if (identity == null) throw new InvalidOperationException("Couldn't get the current user identity");
            var principal = new System.Security.Principal.WindowsPrincipal(identity);

            // Check if this user has the Administrator role. If they do, return immediately.
            // If UAC is on, and the process is not elevated, then this will actually return false.
            if (principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator))
                return true;

            // If we're not running in Vista onwards, we don't have to worry about checking for UAC.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT || Environment.OSVersion.Version.Major < 6)
            {
                // Operating system does not support UAC; skipping elevation check.
                return false;
            }

            // The buffer holds one int, because the elevation type is read back with ReadInt32.
            int tokenInfLength = Marshal.SizeOf(typeof(int));
            IntPtr tokenInformation = Marshal.AllocHGlobal(tokenInfLength);
            try
            {
                var token = identity.Token;
                // tokenInfLength goes in as the buffer size and, on return, holds the number of
                // bytes written.
                var result = NativeMethods.GetTokenInformation(token, TOKEN_INFORMATION_CLASS.TokenElevationType, tokenInformation, tokenInfLength, out tokenInfLength);

                if (!result)
                {
                    // The last Win32 error is turned into an exception and attached as the inner
                    // exception.
                    var exception = Marshal.GetExceptionForHR(Marshal.GetHRForLastWin32Error());
                    throw new InvalidOperationException("Couldn't get token information", exception);
                }

                var elevationType = (TOKEN_ELEVATION_TYPE)Marshal.ReadInt32(tokenInformation);

                switch (elevationType)
                {
                    case TOKEN_ELEVATION_TYPE.TokenElevationTypeDefault:
                        // TokenElevationTypeDefault - User does not have a split token (i.e. non-UAC enabled, or UAC disabled).
                        return false;
                    case TOKEN_ELEVATION_TYPE.TokenElevationTypeFull:
                        // TokenElevationTypeFull - User has a split token, and the process is running elevated.
                        return true;
                    case TOKEN_ELEVATION_TYPE.TokenElevationTypeLimited:
                        // TokenElevationTypeLimited - User has a split token, but the process is not running elevated.
                        return true;
                    default:
                        return false; // Shouldn't happen
                }
            }
            finally
            {
                // Freed in finally so that the unmanaged buffer is released even when the token
                // query fails and the method throws.
                if (tokenInformation != IntPtr.Zero) Marshal.FreeHGlobal(tokenInformation);
            }
        }
    }
}
