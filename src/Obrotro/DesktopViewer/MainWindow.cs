/*
 * Runs one remote session in a form: the constructor reads the launch file and builds the
 * SessionEngine, which answers through OnEngineMessage while the window sends it UI2ENG_ messages
 * through Receive. InternalWindowState and OnResize keep a four-way state in step with the form's,
 * switching between a bordered window and a borderless full-screen region over the monitors. The
 * toolbar is made in OnShown, and connection polling and USB notices start only once the engine
 * reports the session shown. A close is cancelled and turned into a disconnect; the form really
 * closes when the engine reports the session closing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Obrotro.DesktopViewer.Native;
using Obrotro.DesktopViewer.Utilities;
using Obrotro.Diagnostics.Tracing;
using Obrotro.Utility;
using WFICALib;
using IcaParameterNames = Obrotro.CDViewer.IcaParameterNames;

namespace Obrotro.DesktopViewer
{
    /// <summary>
    /// One session's window, titled from the launch file: the Title of the first application
    /// listed under [ApplicationServers], or that application's name. It runs the session through
    /// the engine, windowed or full screen, and keeps its place in the session's settings.
    /// </summary>
    public class MainWindow : Form
    {
        /// <summary>The process's one thumbnail manager, holding every open session.</summary>
        internal static readonly ThumbnailManager Thumbnails = new ThumbnailManager();

        internal readonly EventWaitHandle m_evtHandleClientConnected = new ManualResetEvent(false);
        internal readonly PerDesktopSettings perDesktopSettings;
        internal readonly GlobalSettings globalSettings;
        private readonly SessionEngine engine;
        private readonly SessionView sessionView;
        private readonly SizingScreen sizingScreen;
        /// <summary>
        /// Fires once, ResizeOverlayTimeMS after the last resize message, to take the sizing
        /// overlay down again.
        /// </summary>
        private readonly System.Windows.Forms.Timer sizingTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Started in OnShown; each tick renders a new thumbnail for ThumbnailChange.
        /// </summary>
        private readonly System.Windows.Forms.Timer thumbnailTimer = new System.Windows.Forms.Timer();
        private readonly MainWindowAspectRatio aspectRatio;
        /// <summary>
        /// The code compares states by order: both minimized states must come after Windowed and
        /// Maximized, with MinimizedFromMaximized the first of them.
        /// </summary>
        private InternalWindowStates internalWindowState = InternalWindowStates.Windowed;
        /// <summary>
        /// The bounds to go back to on leaving full screen; taken in OnShown and again on each
        /// switch from Windowed to Maximized.
        /// </summary>
        private Rectangle windowedBounds;
        /// <summary>
        /// Toggled by the engine's ResizingEnabled and ResizingDisabled messages; while false,
        /// WM_SIZING keeps the session's aspect ratio and the view letterboxes the picture.
        /// </summary>
        private bool resizingEnabled = true;
        /// <summary>
        /// Set only when the engine reports the session closing, so that the next Close gets past
        /// OnFormClosing.
        /// </summary>
        private bool sessionClosing;
        private CommonToolbar toolbar;
        private ConnectionDetailsDialog detailsDialog;
        private Obrotro.RedirectionManager.Controller redirection;
        private PrefUI.UsbInsertNotfication insertNotification;
        /// <summary>
        /// Its score stays 0 until the first measurement that is not interrupted, and
        /// ShowConnectionDetails opens nothing until then.
        /// </summary>
        private CCM_CONNECTION_STRENGTH_METRICS metrics;
        /// <summary>
        /// Measures the connection every 5 seconds once StartConnectionStrength has run.
        /// </summary>
        private readonly System.Windows.Forms.Timer metricsTimer = new System.Windows.Forms.Timer { Interval = 5000 };
        private readonly IDictionary<string, string> launchDetails;
        /// <summary>
        /// One toolbar button per open session window, this one included, kept in step by
        /// OnThumbnailUpdate.
        /// </summary>
        private readonly Dictionary<MainWindow, ToolbarButton> sessionButtons = new Dictionary<MainWindow, ToolbarButton>();

        /// <summary>The key shortcuts the toolbar's Shortcuts menu sends to the session.</summary>
        internal static readonly string[] Shortcuts = { "Ctrl+Esc", "Alt+Tab", "Alt+F4", "Ctrl+Shift+Esc" };

        /// <summary>Asks for the connection details; FromSession tells a request of the session's own.</summary>
        public class ShowDetailsEventArgs : EventArgs
        {
            public ShowDetailsEventArgs(bool fromSession)
            {
                FromSession = fromSession;
            }

            public bool FromSession { get; }
        }

        /// <summary>
        /// Raised once for each change to a minimized state, whether the toolbar or the system
        /// minimized the window.
        /// </summary>
        public event EventHandler MinimizedEvent;

        internal event EventHandler<ThumbnailEventArgs> ThumbnailChange;

        /// <param name="launchDetails">The command line's launch details under IcaParameterNames' keys; a detail given there is used over the launch file's.</param>
        internal MainWindow(string icaFileContent, IDictionary<string, string> launchDetails = null)
        {
            // A null dictionary becomes an empty one, so LaunchDetail never needs a null check.
            this.launchDetails = launchDetails ?? new Dictionary<string, string>();
            IcaFile = new IniFile(icaFileContent);
            // The first key of [ApplicationServers] names the application's own section; with
            // none, the empty string is used as the section name for the lookups below.
            string application = IcaFile.GetSectionKeys("ApplicationServers").FirstOrDefault() ?? string.Empty;
            // For example, with the key Desktop1 and Title=Office in section [Desktop1] the name
            // is Office; without a Title it is Desktop1.
            SessionName = IcaFile.GetValue(application, "Title") ?? application;
            Text = SessionName;
            // A non-empty command-line detail wins over the launch file's value.
            TransactionId = LaunchDetail(IcaParameterNames.TransactionId) ?? IcaFile.GetValue(application, "TransactionId");
            // A missing or unparsable id leaves ccmSessionId at 0.
            uint.TryParse(LaunchDetail(IcaParameterNames.CcmSessionId), out uint ccmSessionId);

            perDesktopSettings = new PerDesktopSettings(SessionName);
            globalSettings = new GlobalSettings();
            // The engine reads the launch file through these two lookups, and reports back through
            // OnEngineMessage by message name.
            engine = new SessionEngine(this, IcaFile.GetValue, IcaFile.GetBoolValue, application, OnEngineMessage, ccmSessionId);

            sessionView = new SessionView(this) { Dock = DockStyle.Fill };
            // Hidden until ShowSizingScreen covers the view with a still picture during a resize.
            sizingScreen = new SizingScreen { Visible = false };
            Controls.Add(sizingScreen);
            Controls.Add(sessionView);
            aspectRatio = new MainWindowAspectRatio(this, sessionView);
            MinimumSize = new Size(320, 240);
            // The session's size sets the first client area; saved windowed bounds below take its
            // place.
            ClientSize = engine.SessionSize;
            if (perDesktopSettings.WindowedBounds.HasValue)
            {
                StartPosition = FormStartPosition.Manual;
                Bounds = perDesktopSettings.WindowedBounds.Value;
            }

            // Timer.Interval must be positive, so a setting of 0 or less becomes 1 ms.
            sizingTimer.Interval = Math.Max(1, globalSettings.ResizeOverlayTimeMS);
            sizingTimer.Tick += (sender, e) => HideSizingScreen();
            thumbnailTimer.Interval = Math.Max(1, globalSettings.ThumbnailIntervalMS);
            thumbnailTimer.Tick += (sender, e) => fetchThumbnail();
            // Joins the shared manager at once, so other windows' toolbars can list this session;
            // OnFormClosed removes it.
            Thumbnails.Add(this);
        }

        internal IniFile IcaFile { get; }

        /// <summary>
        /// An empty command-line value counts as absent, so the launch file's value is used in its
        /// place.
        /// </summary>
        private string LaunchDetail(string name) => launchDetails.TryGetValue(name, out string value) && !string.IsNullOrEmpty(value) ? value : null;

        internal string SessionName { get; }

        internal string TransactionId { get; }

        internal SessionEngine Engine => engine;

        internal CommonToolbar Toolbar => toolbar;

        internal ConnectionDetailsDialog DetailsDialog => detailsDialog;

        internal bool SizingScreenShown => sizingScreen.Visible;

        /// <summary>True once the engine has shown the session.</summary>
        internal bool SessionShown { get; private set; }

        /// <summary>
        /// Windowed or full screen (Maximized), or minimized from either. Setting it moves the
        /// window there and tells the session.
        /// </summary>
        public InternalWindowStates InternalWindowState
        {
            get => internalWindowState;
            set
            {
                TraceModule<MyTraceModuleInstaller>.TraceInformation("MainWindow: {0} -> {1}", internalWindowState, value);
                // The old state is kept to tell whether the current bounds belong to a bordered
                // window.
                InternalWindowStates previous = internalWindowState;
                internalWindowState = value;
                switch (value)
                {
                    case InternalWindowStates.Maximized:
                        // Only a bordered window's bounds are worth restoring; coming from any
                        // other state keeps those saved earlier.
                        if (previous == InternalWindowStates.Windowed)
                        {
                            windowedBounds = Bounds;
                        }
                        EnterFullScreen();
                        ToolbarFollowsWindow(true);
                        break;
                    case InternalWindowStates.Windowed:
                        LeaveFullScreen();
                        ToolbarFollowsWindow(false);
                        break;
                    // Both minimized states. Setting WindowState raises OnResize, which finds the
                    // state already minimized and so does not raise MinimizedEvent a second time.
                    default:
                        WindowState = FormWindowState.Minimized;
                        MinimizedEvent?.Invoke(this, EventArgs.Empty);
                        break;
                }
            }
        }

        /// <summary>The monitors the window lies on, in its client coordinates.</summary>
        public IList<Rectangle> MonitorRectangles =>
            new MonitorInfo(Bounds).Monitors.Select(r => RectangleToClient(r)).ToList();

        /// <summary>The client area's inner sides and the window's outer sides, on the screen.</summary>
        public IEnumerable<Edge> GetEdges()
        {
            var edges = new List<Edge>();
            // The client area is taken to the screen so both edge sets share screen coordinates.
            Edge.AddEdges(edges, RectangleToScreen(ClientRectangle), false, "Window");
            Edge.AddEdges(edges, Bounds, true, "Window");
            return edges;
        }

        /// <summary>Raises ThumbnailChange with a small picture of the session.</summary>
        public void fetchThumbnail()
        {
            // A quarter of the view in each direction and at least 1x1; a 1280x720 view gives a
            // 320x180 thumbnail, handed on in the event data.
            var thumbnail = new Bitmap(Math.Max(1, sessionView.Width / 4), Math.Max(1, sessionView.Height / 4));
            using (Graphics graphics = Graphics.FromImage(thumbnail))
            {
                engine.Render(graphics, new Rectangle(Point.Empty, thumbnail.Size));
            }
            ThumbnailChange?.Invoke(this, new ThumbnailEventArgs(new ThumbnailData(this, SessionName, thumbnail)));
        }

        /// <summary>Closes the session the given way; the window closes when the session does.</summary>
        internal void CloseSession(CloseAction action)
        {
            // The message name joins the action's name, so CloseAction.Disconnect sends
            // UI2ENG_CloseDisconnect.
            engine.Receive("UI2ENG_Close" + action, null);
        }

        /// <summary>
        /// WM_SIZING: while the session cannot resize, the proposed window rectangle keeps the
        /// session's aspect ratio.
        /// </summary>
        internal void OnSizing(ref RECT proposed, int edge)
        {
            if (!resizingEnabled)
            {
                aspectRatio.DoSizingWindow(ref proposed, edge, engine.SessionSize);
            }
        }

        protected override void WndProc(ref Message m)
        {
            // For WM_SIZING, lParam points at the proposed window RECT: it is read, adjusted in
            // place and written back, and returning TRUE tells the system the message was handled,
            // so the base handler is skipped.
            if (m.Msg == NativeMethods.WM_SIZING)
            {
                var proposed = (RECT)Marshal.PtrToStructure(m.LParam, typeof(RECT));
                OnSizing(ref proposed, (int)m.WParam);
                Marshal.StructureToPtr(proposed, m.LParam, false);
                m.Result = (IntPtr)1;
                return;
            }
            base.WndProc(ref m);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Tells the engine once the native window exists.
            engine.Receive("UI2ENG_WindowCreated", null);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The first windowed bounds, so leaving full screen later has a place to return to
            // even if the window opens full screen.
            windowedBounds = Bounds;
            // The per-session setting wins over the global one; with neither set the window opens
            // windowed.
            bool fullScreen = perDesktopSettings.ForceFullScreenStartup ?? globalSettings.ForceFullScreenStartup ?? false;
            InternalWindowStates? saved = perDesktopSettings.InternalWindowState;
            // Made before the state switch so that ToolbarFollowsWindow finds a toolbar to set.
            CreateToolbar();
            // A session saved while minimized from full screen reopens full screen, not minimized;
            // one saved minimized from a window reopens windowed.
            if (fullScreen || saved == InternalWindowStates.Maximized || saved == InternalWindowStates.MinimizedFromMaximized)
            {
                InternalWindowState = InternalWindowStates.Maximized;
            }
            thumbnailTimer.Start();
        }

        protected override void OnMove(EventArgs e)
        {
            base.OnMove(e);
            if (toolbar != null && toolbar.Visible)
            {
                toolbar.RepositionBar();
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            engine.Receive("UI2ENG_UIWindowActivated", null);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            engine.Receive("UI2ENG_UIWindowDeactivated", null);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Keeps the internal state in step when the system minimizes or restores the form, as
            // from the taskbar: Maximized minimized becomes MinimizedFromMaximized, and a restore
            // turns it back into Maximized.
            if (WindowState == FormWindowState.Minimized && internalWindowState < InternalWindowStates.MinimizedFromMaximized)
            {
                internalWindowState = internalWindowState == InternalWindowStates.Maximized
                    ? InternalWindowStates.MinimizedFromMaximized : InternalWindowStates.MinimizedFromWindowed;
                MinimizedEvent?.Invoke(this, EventArgs.Empty);
            }
            else if (WindowState != FormWindowState.Minimized && internalWindowState >= InternalWindowStates.MinimizedFromMaximized)
            {
                internalWindowState = internalWindowState == InternalWindowStates.MinimizedFromMaximized
                    ? InternalWindowStates.Maximized : InternalWindowStates.Windowed;
            }
            // The engine follows the view's client size only with a handle, when not minimized,
            // and in a display mode that sizes to the window.
            if (IsHandleCreated && WindowState != FormWindowState.Minimized && FollowsWindowSize)
            {
                engine.Resize(sessionView.ClientSize);
            }
            if (toolbar != null && toolbar.Visible)
            {
                toolbar.RepositionBar();
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // The first close is cancelled and becomes a disconnect; the engine's SessionClosing
            // message sets sessionClosing and closes again, and that close passes. A close another
            // handler already cancelled sends nothing.
            if (!sessionClosing && !e.Cancel)
            {
                // The window closes once the session has closed.
                e.Cancel = true;
                CloseSession(CloseAction.Disconnect);
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Timers stop first so that no tick runs against the parts disposed below.
            thumbnailTimer.Stop();
            sizingTimer.Stop();
            metricsTimer.Stop();
            detailsDialog?.Dispose();
            if (insertNotification != null)
            {
                Usb.DevicesInserted -= OnDevicesInserted;
                insertNotification.Dispose();
            }
            // The manager is static, so this handler would otherwise keep this window alive and
            // keep being called.
            Thumbnails.ThumbnailUpdateAvailable -= OnThumbnailUpdate;
            Thumbnails.Remove(this);
            toolbar?.gripBar.Dispose();
            toolbar?.Dispose();
            // Saved before the engine is disposed, since SaveSettings reads the engine's session
            // size.
            SaveSettings();
            engine.Dispose();
            base.OnFormClosed(e);
        }

        /// <summary>The session is sized to the window unless the display mode fits or shows it at its size.</summary>
        private bool FollowsWindowSize =>
            perDesktopSettings.displayMode != DisplayMode.Fit && perDesktopSettings.displayMode != DisplayMode.Large;

        private void SaveSettings()
        {
            perDesktopSettings.InternalWindowState = internalWindowState;
            // A window closed full screen or minimized saves its last windowed bounds, so the next
            // launch opens windowed at that size.
            perDesktopSettings.WindowedBounds = internalWindowState == InternalWindowStates.Windowed ? Bounds : windowedBounds;
            perDesktopSettings.SessionSize = engine.SessionSize;
            perDesktopSettings.Commit();
        }

        private void EnterFullScreen()
        {
            // A null setting counts as false, which covers only the monitors under the window's
            // screen.
            MonitorInfo monitors = globalSettings.AlwaysUseAllMonitorsForMaximize == true
                ? new MonitorInfo(r => true)
                : new MonitorInfo(Screen.FromControl(this).Bounds);
            // Normal first, so that the borderless bounds set next are not those of a maximized or
            // minimized form.
            WindowState = FormWindowState.Normal;
            FormBorderStyle = FormBorderStyle.None;
            Bounds = monitors.Bounds;
            // Only the monitors show the window, not the gaps between them.
            var region = new Region(Rectangle.Empty);
            foreach (Rectangle monitor in monitors.Monitors)
            {
                // Region coordinates are relative to the window, so each monitor is shifted by the
                // window's origin; with Bounds at (-1280, 0) a monitor at (-1280, 100) lands at
                // (0, 100).
                region.Union(new Rectangle(monitor.X - monitors.Bounds.X, monitor.Y - monitors.Bounds.Y, monitor.Width, monitor.Height));
            }
            Region = region;
            engine.Receive("UI2ENG_Maximize", true);
        }

        private void LeaveFullScreen()
        {
            WindowState = FormWindowState.Normal;
            // Clearing the region and the top-most flag undoes EnterFullScreen and what the
            // session asked for while full screen.
            Region = null;
            FormBorderStyle = FormBorderStyle.Sizable;
            TopMost = false;
            // With no bounds ever saved, the window keeps its current ones.
            if (!windowedBounds.IsEmpty)
            {
                Bounds = windowedBounds;
            }
            engine.Receive("UI2ENG_Maximize", false);
        }

        private void OnEngineMessage(string name, object argument)
        {
            // Enum.Parse throws ArgumentException for a name that is not exactly a
            // WindowMessageType member.
            var message = (WindowMessageType)Enum.Parse(typeof(WindowMessageType), name);
            TraceModule<MyTraceModuleInstaller>.TraceInformation("MainWindow: {0} ({1})", message, argument);
            switch (message)
            {
                case WindowMessageType.ENG2UI_Started:
                    // The monitor layout is sent before the engine hears that the window is ready.
                    SendMonitorLayout();
                    engine.Receive("UI2ENG_Started", null);
                    break;
                case WindowMessageType.ENG2UI_SessionShown:
                    SessionShown = true;
                    // The window may have taken its saved bounds before it had a handle.
                    OnResize(EventArgs.Empty);
                    sessionView.Invalidate();
                    // Relies on the toolbar that OnShown made.
                    toolbar.ShowToolbar(false);
                    // Both start calls return early when already started, so a repeated message
                    // does no harm.
                    StartConnectionStrength();
                    StartUsb();
                    break;
                case WindowMessageType.ENG2UI_ShowConnectionDetailsRequested:
                    if (GlobalSettings.FeatureFlags.ConnectionStrengthIndicatorNotification.IsEnabled)
                    {
                        ShowConnectionDetails(new ShowDetailsEventArgs(true));
                    }
                    break;
                case WindowMessageType.ENG2UI_SessionResized:
                    sessionView.Invalidate();
                    break;
                case WindowMessageType.ENG2UI_SessionSizeOrMoveInProgress:
                    ShowSizingScreen();
                    break;
                case WindowMessageType.ENG2UI_ResizingEnabled:
                case WindowMessageType.ENG2UI_ResizingDisabled:
                    // One flag serves both messages.
                    resizingEnabled = message == WindowMessageType.ENG2UI_ResizingEnabled;
                    break;
                case WindowMessageType.ENG2UI_EnableAppProtection:
                    AppProtection.Enable(IcaFile);
                    break;
                case WindowMessageType.ENG2UI_TopMostChanged:
                    // The argument must be a boxed bool here.
                    TopMost = (bool)argument;
                    break;
                case WindowMessageType.ENG2UI_SessionClosing:
                    // Set before Close so that OnFormClosing lets this close through.
                    sessionClosing = true;
                    Close();
                    break;
            }
        }

        /// <summary>Creates the toolbar and joins its buttons to the window and the session.</summary>
        private void CreateToolbar()
        {
            toolbar = new CommonToolbar(this, perDesktopSettings, globalSettings);
            // Minimizes into the minimized state that remembers whether the window was full
            // screen.
            toolbar.HomeButtonClick += (sender, e) => InternalWindowState = internalWindowState == InternalWindowStates.Maximized
                ? InternalWindowStates.MinimizedFromMaximized : InternalWindowStates.MinimizedFromWindowed;
            toolbar.CtrlAltDelClick += (sender, e) => SendKeys("Ctrl+Alt+Del");
            toolbar.RestoreButtonClick += (sender, e) => InternalWindowState = InternalWindowStates.Windowed;
            toolbar.MaximiseButtonClick += (sender, e) => InternalWindowState = InternalWindowStates.Maximized;
            toolbar.DisconnectButtonClick += (sender, e) => CloseSession(CloseAction.Disconnect);
            toolbar.ShortcutButtonClick += (sender, e) => ShowShortcutsMenu((Control)sender);
            toolbar.ConnectionDetailsButtonClick += (sender, e) => ShowConnectionDetails(e);
            toolbar.PreferencesButtonClick += (sender, e) => ShowPreferences();
            toolbar.UsbButtonClick += (sender, e) => ShowDeviceMenu((Control)sender);
            toolbar.LocalVirtualKeyboardButtonClick += (sender, e) => System.Diagnostics.Process.Start("osk.exe");
            foreach (string keys in Shortcuts)
            {
                // Each iteration has its own keys variable, so every menu item sends its own
                // shortcut.
                toolbar.ShortcutsMenu.Items.Add(keys, null, (sender, e) => SendKeys(keys));
            }
            toolbar.ShortcutsMenu.Renderer = new ModernRenderer();
            // After subscribing, every session already open, this one included, is replayed as an
            // Add so its button appears; later Adds for the same session are ignored.
            Thumbnails.ThumbnailUpdateAvailable += OnThumbnailUpdate;
            foreach (ThumbnailData session in Thumbnails.getAllThumbnails())
            {
                OnThumbnailUpdate(Thumbnails, new ThumbnailEventArgs(ThumbnailState.Add, session.SessionWindow));
            }
        }

        /// <summary>
        /// With the connection strength flag and the toolbar's Connection option on, shows the
        /// connection button and keeps it fed with the engine's measurements.
        /// </summary>
        private void StartConnectionStrength()
        {
            // The Enabled guard keeps a second call from adding a second Tick handler.
            if (metricsTimer.Enabled || !GlobalSettings.FeatureFlags.ConnectionStrengthIndicator.IsEnabled || !globalSettings.Toolbar.IsOptionEnabled("Connection"))
            {
                return;
            }
            toolbar.ShowConnectionDetailsButton();
            metricsTimer.Tick += (sender, e) => MeasureConnection();
            metricsTimer.Start();
            // Measures once at once instead of waiting out the first 5 seconds.
            MeasureConnection();
        }

        private void MeasureConnection()
        {
            // Measuring runs on the thread pool, and the result is marshalled back to the UI
            // thread; BeginInvoke throws InvalidOperationException once the window's handle is
            // gone.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                ConnectionReport report = engine.Measure();
                try
                {
                    BeginInvoke(() => UpdateConnectionStrength(report));
                }
                catch (InvalidOperationException)
                {
                    // The window closed while the connection was measured.
                }
            });
        }

        /// <summary>
        /// Turns the engine's measurement into the metrics the toolbar and the popup show. An
        /// interrupted connection changes only the toolbar's icon; the popup keeps the last
        /// measured values, as it shows the four strengths alone.
        /// </summary>
        internal void UpdateConnectionStrength(ConnectionReport report)
        {
            var score = (ConnectionStrengthScore)report.Score;
            toolbar.UpdateIcon(score);
            // Scores 1 to 4 index Poor, Fair, Good and Excellent; a score of 3 picks index 2,
            // Good.
            string label = score == ConnectionStrengthScore.CONNECTION_STRENGTH_INDICATOR_SCORE_INTERRUPTED
                ? "Interrupted" : new[] { Properties.Resources.ConnectionStrengthStatus_Poor, Properties.Resources.ConnectionStrengthStatus_Fair, Properties.Resources.ConnectionStrengthStatus_Good, Properties.Resources.ConnectionStrengthStatus_Excellent }[report.Score - 1];
            toolbar.UpdateConnectionDetailsButton(Properties.Resources.ConnectionDetailsButtonTooltip + ": " + label, true);
            if (score == ConnectionStrengthScore.CONNECTION_STRENGTH_INDICATOR_SCORE_INTERRUPTED)
            {
                return;
            }
            metrics = new CCM_CONNECTION_STRENGTH_METRICS
            {
                score = score,
                contributingMetrics = report.RoundTripMilliseconds.HasValue ? (uint)ConnectionStrengthMetric.CONNECTION_STRENGTH_METRIC_ROUND_TRIP_TIME : 0,
                roundTripTimeInMilliseconds = (ulong)(report.RoundTripMilliseconds ?? 0),
                clientVersion = typeof(MainWindow).Assembly.GetName().Version.ToString(),
                clientIP = report.LocalAddress,
                remoteHostName = report.RemoteHost,
                gatewayName = LaunchDetail(IcaParameterNames.GatewayUrl) ?? IcaFile.GetValue(engine.Application, "SSLProxyHost"),
                transportProtocol = report.Protocol.ToCharArray(),
            };
            // An open popup takes the new values at once.
            detailsDialog?.UpdateConnectionStrengthMetrics(metrics);
        }

        /// <summary>
        /// Opens the popup under the connection button; a click on the button while the popup is
        /// open closes it instead.
        /// </summary>
        internal void ShowConnectionDetails(ShowDetailsEventArgs e)
        {
            if (metrics.score == 0)
            {
                return;
            }
            if (detailsDialog == null)
            {
                // Made on first use, owned by this window so it stays above it, and hidden before
                // it is placed and shown below.
                detailsDialog = new ConnectionDetailsDialog(engine.StartTime, TransactionId, metrics) { Owner = this };
                detailsDialog.HideDetails();
            }
            else if (!e.FromSession && (detailsDialog.Visible || toolbar.IsMouseClickInsideCSIToolbarIcon(detailsDialog.mousePositionOnCSIDeactivate)))
            {
                // The click that took the focus from the popup has already closed it.
                detailsDialog.Visible = false;
                // Cleared so that the next click on the icon opens the popup again.
                detailsDialog.mousePositionOnCSIDeactivate = Point.Empty;
                return;
            }
            // Centred under the connection button: a centre at x=600 and a popup width of 300 put
            // its left edge at 450, with its top at the toolbar's bottom.
            detailsDialog.Location = new Point(toolbar.GetConnectionStrengthButtonCenterX() - detailsDialog.Width / 2, toolbar.Bottom);
            detailsDialog.Show();
            detailsDialog.Activate();
        }

        /// <summary>The session's redirection managers, made once the window has its handle.</summary>
        internal Obrotro.RedirectionManager.Controller Redirection => redirection ??= new Obrotro.RedirectionManager.Controller(Handle, true);

        /// <summary>
        /// Opens the preferences for this session, centred on the window and owned by it; the
        /// display mode and monitor layout chosen there are the session's from then on.
        /// </summary>
        internal void ShowPreferences()
        {
            using (var dialog = new PrefUI.PreferencesDialog(engine.SessionId, SessionName, Redirection))
            {
                Rectangle bounds = Bounds;
                // Shown modally against this window's handle and rectangle; the settings below are
                // read only after it closes.
                dialog.CtxShowDialog(Handle, bounds.Left, bounds.Top, bounds.Right, bounds.Bottom);
            }
            // The dialog may have changed the display mode, so it is read back and the layout,
            // picture and engine size are all refreshed.
            perDesktopSettings.displayMode = new Obrotro.Settings.Library.DesktopSettings(engine.SessionId).DisplayMode;
            SendMonitorLayout();
            sessionView.Invalidate();
            OnResize(EventArgs.Empty);
        }

        /// <summary>Hands the session the monitors that the session's settings split the window into.</summary>
        private void SendMonitorLayout()
        {
            ArtificialMonitorLayout layout = perDesktopSettings.ArtificialMonitorLayout;
            // Each artificial monitor goes to the engine as its layout rectangle and DPI, with the
            // primary monitor given apart.
            engine.SetMonitorLayout(layout.ArtificialMonitors.Select(m => (m.LayoutRect, m.DPI)).ToArray(), layout.PrimaryMonitor);
        }

        /// <summary>
        /// Each read asks the controller for the manager again; a null result stays null through
        /// the cast, hence the null checks at its uses.
        /// </summary>
        internal Obrotro.RedirectionManager.UsbManager Usb =>
            (Obrotro.RedirectionManager.UsbManager)Redirection.GetManager(engine.SessionId, Obrotro.RedirectionManager.ManagerCategory.USB);

        /// <summary>With an active USB manager, shows the USB button and offers inserted devices.</summary>
        private void StartUsb()
        {
            // Does nothing when already started or when there is no active USB manager.
            if (insertNotification != null || Usb?.IsActive() != true)
            {
                return;
            }
            toolbar.UsbButtonVisible = true;
            insertNotification = new PrefUI.UsbInsertNotfication();
            insertNotification.Initialize(engine.SessionId, Usb, IntPtr.Zero, true);
            Usb.DevicesInserted += OnDevicesInserted;
        }

        private void OnDevicesInserted(object sender, EventArgs e)
        {
            try
            {
                // The event may arrive on another thread, so the notice is shown on the UI thread.
                BeginInvoke((Action)(() => insertNotification.ShowInsertNotification()));
            }
            catch (InvalidOperationException)
            {
                // The window closed as the devices came.
            }
        }

        internal PrefUI.UsbInsertNotfication InsertNotification => insertNotification;

        /// <summary>Opens the device menu under the USB button.</summary>
        internal PrefUI.DeviceMenu ShowDeviceMenu(Control button)
        {
            // A new menu on each call, returned to the caller; its manage button opens this
            // session's preferences.
            var menu = new PrefUI.DeviceMenu();
            menu.Initialize(engine.SessionId, Usb);
            menu.ManageButtonClicked += id => ShowPreferences();
            menu.Closed += (sender, e) => toolbar.IgnoreFastUSBClick();
            Point below = button.PointToScreen(new Point(0, button.Height));
            menu.CtxShow(below.X, below.Y);
            return menu;
        }

        /// <summary>Sends keys to the session, which then shows them.</summary>
        private void SendKeys(string keys)
        {
            engine.SendKeys(keys);
            // Repaints so the session's response to the keys shows.
            sessionView.Invalidate();
        }

        private void ToolbarFollowsWindow(bool fullScreen)
        {
            if (toolbar != null)
            {
                toolbar.CommonToolBarMode = fullScreen ? CommonToolBarModes.Fullscreen : CommonToolBarModes.Windowed;
                toolbar.gripBar.WindowModeChanged(fullScreen);
            }
        }

        /// <summary>Opens the Shortcuts menu below its button.</summary>
        internal void ShowShortcutsMenu(Control button)
        {
            toolbar.ShortcutsMenu.Show(button, new Point(0, button.Height));
        }

        /// <summary>Keeps one toolbar button per open session, with its thumbnail.</summary>
        private void OnThumbnailUpdate(object sender, ThumbnailEventArgs e)
        {
            MainWindow session = e.Data.SessionWindow;
            // The button is null for a session with none yet; each case below acts only where that
            // matters.
            sessionButtons.TryGetValue(session, out ToolbarButton button);
            switch (e.State)
            {
                case ThumbnailState.Add when button == null:
                    // The argument marks the button for this window's own session.
                    button = CommonToolbar.CreateSessionButton(session == this);
                    button.SetLabelText(session.SessionName);
                    // Clicking brings the session of that button forward, restoring it if
                    // minimized.
                    button.ButtonClick += (s, a) => session.BringForward();
                    sessionButtons.Add(session, button);
                    toolbar.SessionButtons.Add(button);
                    break;
                case ThumbnailState.Update when button != null:
                    button.SetDesktopImage(e.Data.Bitmap, false);
                    break;
                case ThumbnailState.Remove when button != null:
                    sessionButtons.Remove(session);
                    toolbar.SessionButtons.Remove(button);
                    button.Dispose();
                    break;
            }
        }

        /// <summary>Brings this session's window in front, restoring it when minimized.</summary>
        internal void BringForward()
        {
            // A minimized window returns to the state it was minimized from.
            if (internalWindowState >= InternalWindowStates.MinimizedFromMaximized)
            {
                InternalWindowState = internalWindowState == InternalWindowStates.MinimizedFromMaximized
                    ? InternalWindowStates.Maximized : InternalWindowStates.Windowed;
            }
            // Raised over a full-screen session, which is top-most, then left as top-most as its state makes it.
            bool topMost = TopMost;
            // Setting TopMost and putting it back raises the window even over a top-most
            // full-screen window, then leaves its flag as it was.
            TopMost = true;
            TopMost = topMost;
            Activate();
            BringToFront();
        }

        /// <summary>Covers the session with its last picture while it resizes.</summary>
        private void ShowSizingScreen()
        {
            // A still of the view as it stands, at least 1x1, shown in the view's place.
            var picture = new Bitmap(Math.Max(1, sessionView.Width), Math.Max(1, sessionView.Height));
            sessionView.DrawToBitmap(picture, new Rectangle(Point.Empty, picture.Size));
            // The previous still is disposed before it is replaced.
            sizingScreen.sizingImage.Image?.Dispose();
            sizingScreen.sizingImage.Image = picture;
            sizingScreen.RenderRect = sessionView.Bounds;
            sizingScreen.Location = sessionView.Location;
            sizingScreen.Visible = true;
            sizingScreen.BringToFront();
            // Restarting the timer keeps the overlay up until ResizeOverlayTimeMS after the last
            // resize message: with 500 ms and messages every 100 ms it hides 500 ms after the last
            // one.
            sizingTimer.Stop();
            sizingTimer.Start();
        }

        private void HideSizingScreen()
        {
            // Stopped here so the timer fires once per sizing run.
            sizingTimer.Stop();
            sizingScreen.Visible = false;
            sessionView.Invalidate();
        }

        /// <summary>The session's picture: sized to the window, fitted into it, or at the session's size.</summary>
        private sealed class SessionView : Panel
        {
            /// <summary>
            /// Reads the window's engine, display mode and resizing flag on every paint.
            /// </summary>
            private readonly MainWindow window;

            public SessionView(MainWindow window)
            {
                this.window = window;
                // Double buffering keeps the repeated invalidations from flickering.
                DoubleBuffered = true;
                BackColor = Color.Black;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                Size session = window.engine.SessionSize;
                Rectangle target = ClientRectangle;
                // Large draws at the session's own size from the top-left corner; Fit, or a
                // session that cannot resize, scales it evenly and centres it; otherwise it fills
                // the panel.
                if (window.perDesktopSettings.displayMode == DisplayMode.Large)
                {
                    target = new Rectangle(Point.Empty, session);
                }
                else if (window.perDesktopSettings.displayMode == DisplayMode.Fit || !window.resizingEnabled)
                {
                    // For example, a 960x800 panel and a 1920x1080 session give a scale of 0.5 and
                    // a 960x540 picture at (0, 130).
                    float scale = Math.Min((float)Width / session.Width, (float)Height / session.Height);
                    var size = new Size((int)(session.Width * scale), (int)(session.Height * scale));
                    target = new Rectangle((Width - size.Width) / 2, (Height - size.Height) / 2, size.Width, size.Height);
                }
                window.engine.Render(e.Graphics, target);
            }
        }
    }
}
