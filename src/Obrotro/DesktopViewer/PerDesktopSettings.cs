/*
 * Loads one desktop's viewer settings from a settings store keyed by its unique id, keeps them in
 * properties, and writes them back on Commit. The constructor reads a config file path from the
 * registry, opens the store read-only and fills the properties. The monitor layout is read from
 * and written to fixed values under the current user's viewer registry key, not the store. Changes
 * to the display mode and the monitor layout are tracked with flags, so Commit raises
 * DisplayModeChanged and rewrites the layout only when one of them was assigned after loading or
 * after the last Commit.
 */
using Obrotro.RedirectionManager;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;

namespace Obrotro.DesktopViewer
{
    public class PerDesktopSettings
    {
        /// <summary>
        /// Key under which this desktop's settings live; passed to DataStore.Create both when
        /// loading and on Commit.
        /// </summary>
        private readonly string uniqueId;
        /// <summary>
        /// Read from the registry in the constructor, or null when none is set or it is empty. A
        /// non-null path makes Commit take the shared static lock.
        /// </summary>
        private readonly string configFilePath;
        /// <summary>
        /// Shared by all instances, so Commits from different desktops that write to a config file
        /// run one at a time.
        /// </summary>
        private static object globalConfigFileLock = new object ();
        private const string CONFIG_FILE_PATH = "ConfigFilePath";
        // setting names
        private const string DISPLAY_SETTING = "DisplaySetting";
        /// <summary>
        /// Used when the stored display mode is missing or does not parse.
        /// </summary>
        const DisplayMode DEFAULT_DisplayMode = DisplayMode.WINDOWED;
        private const string MINI_TOOLBAR_OFFSET_SETTING = "MiniToolbarOffset";
        private const string MINI_TOOLBAR_EDGE_SETTING = "MiniToolbarEdge";
        private const string WINDOWED_BOUNDS_SETTING = "WindowedBounds";
        private const string SESSION_SIZE_SETTING = "SessionSize";
        private const string INTERNAL_WINDOW_STATE_SETTING = "InternalWindowState";
        private const string GTB_LOCATION_SETTING = "GiantToolbarLocation";
        private const string GTB_TAG_OFFSET = "GiantToolbarTagOffsetPer64k";
        private const string RESIZE_GRIP_OFFSET = "ResizeGripOffset";
        private const string DPI_SETTING = "DPI";
        #region DisplayMode
        /// <summary>
        /// Set only when the display mode gets a different value; Commit raises DisplayModeChanged
        /// and then clears it.
        /// </summary>
        private bool displayMode_Changed = false;
        private DisplayMode _displayMode;

        #endregion

        #region MonitorSettings
        /// <summary>
        /// Set by any assignment of ArtificialMonitorLayout. While set, reads return the assigned
        /// layout instead of reloading it, and Commit saves it to the registry and clears the flag.
        /// </summary>
        private bool artificialMonitorLayout_Changed = false;
        private ArtificialMonitorLayout _artificialMonitorLayout;
        #endregion

        /// <summary>
        /// Per-instance lock used by Commit when there is no config file path, so it only keeps
        /// Commits on this same instance apart.
        /// </summary>
        private object dummyLock = new object ();

    public PerDesktopSettings (string uniqueId)
        {
            this.uniqueId = uniqueId;
            RegistryKey[] rootKeys = new RegistryKey[] { Registry.CurrentUser, Registry.LocalMachine };
            // The current-user hive is listed before the local-machine hive. An empty path is then
            // turned into null, so both count as no config file.
            configFilePath = (string)RegistryDataStore.registryValueFallback (rootKeys, "Software\\Obrotro\\XenDesktop\\DesktopViewer\\", CONFIG_FILE_PATH);
            if (configFilePath != null && configFilePath.Length == 0)
            {
                configFilePath = null;
            }
            DataStore store = DataStore.Create (uniqueId, configFilePath, false); // not writable
            // A missing or unparsable display mode falls back to WINDOWED. It is assigned through
            // the property, so a stored UNKNOWN or COUNT throws here. Loading it is no change.
            displayMode = EnumValueFromText ((string)store.GetSetting (DISPLAY_SETTING), typeof (DisplayMode)) as DisplayMode? ?? DEFAULT_DisplayMode;
            displayMode_Changed = false;
            // Reads the layout straight from the registry, not from the store; any failure leaves
            // the one-monitor default.
            LoadMonitorLayoutFromRegistry ();
            // let's get all other settings while it is open
            MiniToolbarOffset = (int?)store.GetSetting (MINI_TOOLBAR_OFFSET_SETTING, typeof (int));
            MiniToolbarEdge = (string)store.GetSetting (MINI_TOOLBAR_EDGE_SETTING, typeof (string));
            WindowedBounds = (Rectangle?)store.GetSetting (WINDOWED_BOUNDS_SETTING, typeof (Rectangle));
            SessionSize = (Size?)store.GetSetting (SESSION_SIZE_SETTING, typeof (Size));
            // Parsed from text like the display mode, but with no default: missing or unparsable
            // text leaves it null.
            InternalWindowState = (InternalWindowStates?) EnumValueFromText((string) store.GetSetting(INTERNAL_WINDOW_STATE_SETTING), typeof(InternalWindowStates));
            GTBLocation = (Point?)store.GetSetting(GTB_LOCATION_SETTING, typeof (Point));
            GTBTagOffset = (int?)store.GetSetting (GTB_TAG_OFFSET, typeof(int));
            ResizeGripOffset = (int?)store.GetSetting (RESIZE_GRIP_OFFSET, typeof(int));
            // Only read here; the property has a private setter and Commit does not write it.
            ForceFullScreenStartup = (bool?)store.GetSetting (GlobalSettings.FORCE_FULLSCREEN_STARTUP, typeof (bool));
            DPI = (int?)store.GetSetting(DPI_SETTING, typeof(int));
            store.Commit ();
        }

        /// <summary>
        /// Parses enum text ignoring case and returns the boxed value, or null when Enum.Parse
        /// rejects it. ArgumentNullException derives from ArgumentException, so null text is caught
        /// as well.
        /// </summary>
        private object EnumValueFromText (string enumTextValue, Type enumType)
        {
            try
            {
                return Enum.Parse (enumType, enumTextValue, true);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        public DisplayMode getDisplayMode()
        {
            return _displayMode;
        }

        /// <summary>
        /// Same range check and change tracking as the displayMode setter, without the trace. Valid
        /// values lie strictly between UNKNOWN and COUNT, so the check relies on the enum's numeric
        /// order.
        /// </summary>
        public void setDisplayMode(DisplayMode data)
        {
            if ((data >= DisplayMode.COUNT) || (data <= DisplayMode.UNKNOWN))
            {
                throw new ArgumentException ("Illegal DisplayMode", "value");
            }

            if (_displayMode != data)
            {
                _displayMode = data;
                displayMode_Changed = true;
            }
        }


        /// <summary>
        /// Writes the display mode and each non-null property to a writable store under the chosen
        /// lock. Then, outside the lock, it raises DisplayModeChanged and saves the monitor layout
        /// if their flags are set.
        /// </summary>
        public void Commit ()
        {
            // With a config file every instance locks the same static object, so writes to that
            // file are serialized; without one only this instance's lock is taken.
            lock (configFilePath != null ? globalConfigFileLock : dummyLock)
            {
                DataStore dataStore = DataStore.Create (uniqueId, configFilePath, true);
                // Written on every Commit as the enum name, which the constructor parses back.
                dataStore.SetSetting (DISPLAY_SETTING, displayMode.ToString ());
                if (MiniToolbarOffset.HasValue)
                {
                    dataStore.SetSetting (MINI_TOOLBAR_OFFSET_SETTING, MiniToolbarOffset.Value);
                }
                if (MiniToolbarEdge != null)
                {
                    dataStore.SetSetting (MINI_TOOLBAR_EDGE_SETTING, MiniToolbarEdge);
                }
                if (WindowedBounds.HasValue)
                {
                    dataStore.SetSetting (WINDOWED_BOUNDS_SETTING, WindowedBounds.Value);
                }
                if (SessionSize.HasValue)
                {
                    dataStore.SetSetting (SESSION_SIZE_SETTING, SessionSize.Value);
                }
                if (InternalWindowState.HasValue)
                {
                    dataStore.SetSetting (INTERNAL_WINDOW_STATE_SETTING, InternalWindowState.Value.ToString ());
                }
                if (GTBLocation.HasValue)
                {
                    dataStore.SetSetting(GTB_LOCATION_SETTING, GTBLocation.Value);
                }
                if (GTBTagOffset.HasValue)
                {
                    dataStore.SetSetting (GTB_TAG_OFFSET, GTBTagOffset.Value);
                }
                if (ResizeGripOffset.HasValue)
                {
                    dataStore.SetSetting (RESIZE_GRIP_OFFSET, ResizeGripOffset.Value);
                }

                if (DPI.HasValue)
                {
                    dataStore.SetSetting(DPI_SETTING, DPI.Value);
                }

                dataStore.Commit ();
            }
            
           
            // Raised after the store is committed and outside the lock, so handlers that read
            // settings see the saved values. The flag is cleared only after the handlers return.
            if (displayMode_Changed)
            {
                OnDisplayModeChanged ();
                displayMode_Changed = false;
            }
            if (artificialMonitorLayout_Changed)
            {
                // Unlike the other settings, the layout goes straight to the registry and not to
                // the store.
                SaveMonitorLayoutToRegistry ();
                artificialMonitorLayout_Changed = false;
            }
        }

        public DisplayMode displayMode
        {
            get
            {
                return _displayMode;
            }
            set
            {
                if ((value >= DisplayMode.COUNT) || (value <= DisplayMode.UNKNOWN))
                {
                    Obrotro.Diagnostics.Tracing.TraceModule<MyTraceModuleInstaller>.TraceError (new Obrotro.Diagnostics.Tracing.TC (), "PerDesktopSettings.cs, DisplayMode : Illegal DisplayMode");
                    throw new ArgumentException ("Illegal DisplayMode", "value");
                }

                // Assigning the current value leaves the flag unset, so Commit raises no event for
                // it.
                if (_displayMode != value)
                {
                    _displayMode = value;
                    displayMode_Changed = true;
                }
            }
        }

        /// <summary>
        /// Called only from Commit, with empty arguments.
        /// </summary>
        private void OnDisplayModeChanged ()
        {
            if (DisplayModeChanged != null)
            {
                DisplayModeChanged (this, EventArgs.Empty);
            }
        }

        public event EventHandler DisplayModeChanged;

        public ArtificialMonitorLayout ArtificialMonitorLayout
        {
            get
            {
                // A read reloads the layout from the registry, unless a layout was set and not yet
                // committed.
                if (!artificialMonitorLayout_Changed)
                {
                    LoadMonitorLayoutFromRegistry ();
                }
                return _artificialMonitorLayout;
            }
            set
            {
                // Stored as given; the flag makes the getter return it until Commit saves it.
                _artificialMonitorLayout = value;
                artificialMonitorLayout_Changed = true;
            }
        }

        /// <summary>
        /// Deletes every value under the viewer key whose name contains MonitorTable, then, if the
        /// layout is set, writes a header value and one value per monitor. If the key does not
        /// exist nothing is written. With SetLayout false the saved layout is only removed.
        /// </summary>
        private void SaveMonitorLayoutToRegistry ()
        {
            using (var applicationKey = Registry.CurrentUser.OpenSubKey ("SOFTWARE\\Obrotro\\XenDesktop\\DesktopViewer", true))
            {
                if (applicationKey != null)
                {
                    // Clear any previously saved layouts
                    foreach (string existingValueName in applicationKey.GetValueNames ())
                    {
                        if (existingValueName.Contains ("MonitorTable"))
                        {
                            applicationKey.DeleteValue (existingValueName);
                        }
                    }

                    // Save monitor layout setting
                    if (_artificialMonitorLayout.SetLayout)
                    {
                        int numArtificialMonitors = _artificialMonitorLayout.ArtificialMonitorCount;
                        int primaryMonitor = _artificialMonitorLayout.PrimaryMonitor;
                        applicationKey.SetValue ("MonitorTable", //must add dummy code at end to trick the receiver code, its splitting code is buggy
                            string.Format ("{{{0},{1},junkdatatotrickbuginreceiver}}", numArtificialMonitors, primaryMonitor),
                            RegistryValueKind.String);

                        for (int i = 0; i < numArtificialMonitors; i++)
                        {
                            ArtificialMonitor mon = _artificialMonitorLayout.ArtificialMonitors[i];
                            RectangleF monRect = mon.LayoutRect;
                            // Coordinates are scaled by 100 and rounded: a monitor with Left 1.5
                            // and Right 2.5 is stored as 150 and 250.
                            int left = (int)Math.Round (monRect.Left * 100);
                            int top = (int)Math.Round (monRect.Top * 100);
                            int right = (int)Math.Round (monRect.Right * 100);
                            int bottom = (int)Math.Round (monRect.Bottom * 100);
                            int dpi = (int)(mon.DPI);
                            // Each value holds the rectangle twice, then the DPI, e.g.
                            // {150,0,250,100}:{150,0,250,100}:{96}; loading reads only the first
                            // rectangle and the DPI.
                            applicationKey.SetValue (string.Format ("MonitorTable_Monitor[{0}]", i),
                                string.Format ("{{{0},{1},{2},{3}}}:{{{0},{1},{2},{3}}}:{{{4}}}", left, top, right, bottom, dpi),
                                RegistryValueKind.String);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds _artificialMonitorLayout from the values SaveMonitorLayoutToRegistry writes.
        /// Any exception is caught and leaves ArtificialMonitorLayout.OneMonitor, for example a
        /// missing key, a missing value or text that does not match, where the empty group fails
        /// int.Parse.
        /// </summary>
        private void LoadMonitorLayoutFromRegistry ()
        {
            try
            {
                using RegistryKey applicationKey = Registry.CurrentUser.OpenSubKey ("SOFTWARE\\Obrotro\\XenDesktop\\DesktopViewer");
                string layoutSetting = (string)applicationKey.GetValue ("MonitorTable");

                // Takes a single-digit count of 1 to 8 and a primary index of 0 to 7 from the
                // header; any text after them is ignored.
                Regex numMonRegex = new Regex (Regex.Escape ("{") + "([1-8]),([0-7]),.*" + Regex.Escape ("}"));
                Match numMonRegexMatch = numMonRegex.Match (layoutSetting);
                int numMon = int.Parse (numMonRegexMatch.Groups[1].Value);
                int primaryMon = int.Parse (numMonRegexMatch.Groups[2].Value);

                // A layout read from the registry is always marked as set.
                bool layoutSet = true;
                List<ArtificialMonitor> artificialMonitors = new List<ArtificialMonitor> ();
                for (int i = 0; i < numMon; i++)
                {
                    var layout = (string)applicationKey.GetValue (string.Format ("MonitorTable_Monitor[{0}]", i));
                    // Groups 1 to 4 are the first rectangle and group 9 is the DPI; groups 5 to 8
                    // repeat the rectangle and are not read. The pattern \d+ has no minus sign, so
                    // a negative coordinate makes the load fall back to the default.
                    Regex amRegex = new Regex (Regex.Escape ("{") + @"(\d+),(\d+),(\d+),(\d+)" + Regex.Escape ("}") + ":" +
                        Regex.Escape ("{") + @"(\d+),(\d+),(\d+),(\d+)" + Regex.Escape ("}") + ":" + Regex.Escape ("{") + @"(\d+)" + Regex.Escape ("}"));
                    Match monitorMatch = amRegex.Match (layout);
                    int left = int.Parse (monitorMatch.Groups[1].Value);
                    int top = int.Parse (monitorMatch.Groups[2].Value);
                    int right = int.Parse (monitorMatch.Groups[3].Value);
                    int bottom = int.Parse (monitorMatch.Groups[4].Value);
                    int monDpi = int.Parse (monitorMatch.Groups[9].Value);

                    // Undoes the scaling and turns right and bottom back into width and height:
                    // stored 150,0,250,100 gives a rectangle at (1.5, 0) sized 1.0 by 1.0.
                    float actleft = left / 100.0f;
                    float acttop = top / 100.0f;
                    float actwidth = (right - left) / 100.0f;
                    float actheight = (bottom - top) / 100.0f;

                    RectangleF layoutRect = new RectangleF (actleft, acttop, actwidth, actheight);
                    ArtificialMonitor monitor = new ArtificialMonitor (layoutRect, monDpi);
                    artificialMonitors.Add (monitor);
                }

                _artificialMonitorLayout = new ArtificialMonitorLayout (artificialMonitors.ToArray (), primaryMon, layoutSet);
            }
            catch (Exception e)
            {
                // Some issues with regex match, treat as error and reset settings to default
                Obrotro.Diagnostics.Tracing.TraceModule<MyTraceModuleInstaller>.TraceError (new Obrotro.Diagnostics.Tracing.TC (), "Error loading monitor layout settings from registry. {0}", e.Message);
                _artificialMonitorLayout = ArtificialMonitorLayout.OneMonitor;
            }
        }

        /// <summary>
        /// Plain stored values; null means not loaded or not set, and Commit then skips it.
        /// </summary>
        public int? MiniToolbarOffset { get; set; }
        public string MiniToolbarEdge { get; set; }
        public Rectangle? WindowedBounds { get; set; }
        public Size? SessionSize { get; set; }
        public InternalWindowStates? InternalWindowState { get; set; }
        public Point? GTBLocation { get; set; }
        public int? GTBTagOffset { get; set; }
        public int? ResizeGripOffset { get; set; }
        public bool? ForceFullScreenStartup { get; private set; }
        public int? DPI { get; set; }
    }
}
