/*
 * Shows a borderless row of toolbar buttons that slides down from the top edge of the parent
 * MainWindow, or of a chosen monitor when the parent is full screen, under the control of a
 * separate CommonToolbarTag grip form. The constructor fills buttonFlowPanel in display order.
 * Each button's click raises a public event through a private On...Clicked method, and some
 * buttons collapse the bar first; every button's hover events feed a shared 7000 ms hide timer.
 * ShowToolbar, RepositionBar, the slide timer and SetSlidePosition share ToolBarScreen (null in
 * windowed mode), GripBarDown, the showing and animating flags and a clipping Region that reveals
 * only part of the form. The grip's horizontal place is saved in the per-desktop settings as a
 * fraction scaled to 65536. WndProc rescales the buttons on DPI changes, holding this back during
 * a move or resize, and switches button transparency on remote session connect and disconnect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Diagnostics.Contracts;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Obrotro.DesktopViewer.Native;
using Microsoft.Win32;
using Obrotro.DesktopViewer.Properties;
using Obrotro.DesktopViewer.Utilities;
using Obrotro.Diagnostics.Tracing;
using Windows.Win32.UI.WindowsAndMessaging;
using static Obrotro.Diagnostics.Tracing.TraceModule<Obrotro.DesktopViewer.MyTraceModuleInstaller>;

namespace Obrotro.DesktopViewer
{
    /// <summary>
    /// Two owned forms work as one: parentDisplay owns gripBar and gripBar owns this form, so
    /// Windows keeps the toolbar above the grip and both above the main window.
    /// </summary>
    class CommonToolbar : System.Windows.Forms.Form
    {
        /// <summary>
        /// Runs only the designer setup. Being private, it is reached only through the public
        /// constructor, which chains here first.
        /// </summary>
        private CommonToolbar()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Separate form holding the grip image. ShowToolbar shows it and HideToolbar hides it
        /// together with this form, and slides and repositioning move it in step with the bar.
        /// </summary>
        public CommonToolbarTag gripBar;
        public ContextMenuStrip ShortcutsMenu;


        #region Controls

        /// <summary>
        /// Button fields in flow order. LocalVirtualKeyboard_Button exists only on devices that
        /// report touch or pen input, and ConnectionDetails_Button only when the Connection option
        /// is on, so both can stay null.
        /// </summary>
        ToolbarButton Home_Button;
        ToolbarButton CtrlAltDel_Button;
        ToolbarButton Preferences_Button;
        ToolbarButton Usb_Button;
        ToolbarButton Restore_Button;
        ToolbarButton Maximise_Button;
        ToolbarButton Disconnect_Button;
        ToolbarButton Shortcut_Button;
        ToolbarButton LocalVirtualKeyboard_Button;
        ToolbarButton ConnectionDetails_Button;
        /// <summary>
        /// The visible part of the form, in form coordinates, applied as Region. ShowToolbar and
        /// SetSlidePosition set its Y and Height to reveal the bottom slice during a slide, while
        /// RepositionBar only refreshes its Width.
        /// </summary>
        Rectangle clippingRegionRect;
        #endregion

        /// <summary>
        /// Set through CommonToolBarMode. RepositionBar replaces Unknown with Windowed or
        /// Fullscreen, depending on whether the parent is full screen.
        /// </summary>
        private CommonToolBarModes commonToolBarMode;
        private readonly PerDesktopSettings perDesktopSettings;
        private readonly GlobalSettings globalSettings;

        #region Methods

        #region Member Variables

        /// <summary>
        /// Nested inside buttonFlowPanel right after the Home button and holds the session buttons.
        /// Visible only in Fullscreen mode.
        /// </summary>
        FlowLayoutPanel activeSessions;

        public MainWindow parentDisplay;
        /// <summary>
        /// Set by AlwaysHideToolbar and never cleared. Once it is set, ShowToolbar returns at once.
        /// </summary>
        bool _AlwaysHideToolbar;
        /// <summary>
        /// Current DPI divided by 96; for example, 144 DPI gives 1.5. Updated from WM_DPICHANGED.
        /// </summary>
        float _CustomScale = 1;
        /// <summary>
        /// Scale the form was laid out at, taken from its auto-scale dimensions. It is passed with
        /// _CustomScale to each button so the button can scale relative to that start.
        /// </summary>
        float _InitialCustomScale = 1;
        /// <summary>
        /// Guards PerformCustomScale against running again while a pass is under way.
        /// </summary>
        bool _CustomScaleInProgress;
        /// <summary>
        /// True between WM_ENTERSIZEMOVE and WM_EXITSIZEMOVE. DPI changes inside that span are
        /// applied at its end.
        /// </summary>
        bool _SizeOrMoveInProgress;
        /// <summary>
        /// Window rectangle suggested by the last WM_DPICHANGED. It stays Empty until the first one
        /// arrives, and while it is Empty, PerformCustomScale keeps the size.
        /// </summary>
        Rectangle _CustomScaleNewWindowSize = Rectangle.Empty;
        /// <summary>
        /// DPI scale when the current move or resize began; it is compared with _CustomScale when
        /// the move or resize ends.
        /// </summary>
        float _CustomScaleBeforeSizeMove = 1;
        Screen _toolBarScreen = null;
        /// <summary>
        /// Makes ShowToolbar's one-time work (scaling, button reordering, grip image setup) run on
        /// the first show only.
        /// </summary>
        bool firstTimeDone;
        bool gripBarDown;
        /// <summary>
        /// True from the start of a slide until the timer's Finished handler. New slide requests
        /// and hover openings are ignored meanwhile.
        /// </summary>
        bool animating;
        /// <summary>
        /// Direction of the last slide requested, true for down. AnimateGiantBar skips a request in
        /// the same direction.
        /// </summary>
        bool showing;
        /// <summary>
        /// Preferred monitor for full-screen placement. It is read once from settings, and
        /// SetToolBarScreen keeps it while it stays visible inside the parent's region.
        /// </summary>
        Screen savedScreen;
        /// <summary>
        /// Makes the saved GTBLocation setting be read only once per instance.
        /// </summary>
        bool locationInitialized;
        /// <summary>
        /// Non-zero only after session notification registration succeeded, so InternalDispose
        /// unregisters just that handle.
        /// </summary>
        IntPtr WTSRegisteredHandle = IntPtr.Zero;
        System.Windows.Forms.Timer connectionBarTimer;

        /// <summary>
        /// GetSystemMetrics index whose low four bits flag integrated or external touch and pen
        /// digitizers.
        /// </summary>
        const uint SM_DIGITIZER = 94;
        /// <summary>
        /// WTS flag asking for notifications about the current session only.
        /// </summary>
        const int NOTIFY_FOR_THIS_SESSION = 0;
        #endregion

        /// <summary>
        /// Builds the grip form and the buttons, then reads the DPI scale. Buttons are added to
        /// buttonFlowPanel in display order, so moving a block here moves that button on screen.
        /// mainWindow and gs must be non-null, since both are dereferenced below.
        /// </summary>
        public CommonToolbar(MainWindow mainWindow, PerDesktopSettings pds, GlobalSettings gs)
            : this()
        {
            using (TraceEntryExit())
            {
                this.perDesktopSettings = pds;
                this.globalSettings = gs;

                this.parentDisplay = mainWindow;
                // Minimizing the main window slides the bar up if it is down.
                this.parentDisplay.MinimizedEvent += delegate(object b, EventArgs e)
                {
                    TraceInformation("CommonToolbar: CommonToolbar: MinimizedEvent.");
                    CollapseToolbar();
                };

                // Subscribed while the list is still new and empty, so every session button
                // reaches activeSessions through SessionButtons_ListChanged.
                this.sessionButtons.ListChanged += SessionButtons_ListChanged;

                if (SystemInformation.HighContrast)
                {
                    TraceInformation("CommonToolbar: CommonToolbar: HighContrast.");
                    BackColor = SystemColors.Control;
                    ForeColor = SystemColors.ControlText;
                }

                // The grip form gets a back-reference to this toolbar. MoveFinished stores the
                // grip's new position, and a click on its image toggles the bar.
                this.gripBar = new CommonToolbarTag(this);
                this.gripBar.MoveFinished += new System.EventHandler(this.gripBar_MoveFinished);
                this.gripBar.gripBarImage.MouseClick += giantToolbar_MouseClick;

                // Hover opening is wired only when the setting is on; clicks on the grip work
                // either way.
                if (this.globalSettings.ShowToolbarOnHover)
                {
                    TraceInformation("CommonToolbar: CommonToolbar: ShowToolbarOnHover.");

                    this.gripBar.gripBarImage.MouseEnter += giantToolbar_MouseEnter;
                    this.gripBar.gripBarImage.MouseLeave += giantToolbar_MouseLeave;
                    this.gripBar.MouseEnter += giantToolbar_MouseEnter;
                    this.gripBar.MouseLeave += giantToolbar_MouseLeave;
                }

                // Activation of the grip form counts as activation of the toolbar for
                // IsActiveWindow.
                this.gripBar.Activated += GiantToolBar_Activated;
                this.gripBar.Deactivate += GiantToolBar_Deactivate;
                this.gripBar.Owner = this.parentDisplay;
                this.Owner = this.gripBar;

                // Button Control.
                this.Home_Button = new ToolbarButton(ButtonTypes.LeftButton,
                    String.Format(CultureInfo.CurrentUICulture, Resources.HomeButtonLabel),
                    String.Format(CultureInfo.CurrentUICulture, Resources.HomeButtonToolTip), Resources._000_HomeDesktop_h32bit_55x45, Resources._000_HomeDesktopHover_h32bit_55x45);
                // GetToolBarDesktopImage returns a small wallpaper thumbnail, or null when no
                // wallpaper can be read.
                this.Home_Button.SetDesktopImage(this.GetToolBarDesktopImage(), false);
                // Collapsing before raising the event starts the slide up before subscribers
                // react.
                this.Home_Button.ButtonClick += delegate(object b, EventArgs e)
                {
                    TraceInformation("CommonToolbar: CommonToolbar: Home button clicked.");
                    CollapseToolbar();
                    this.OnHomeButtonClicked();
                };
                this.Home_Button.MouseEnter += giantToolbar_MouseEnter;
                this.Home_Button.MouseLeave += giantToolbar_MouseLeave;
                this.buttonFlowPanel.Controls.Add(this.Home_Button);


                // active sessions icons panel
                this.activeSessions = new FlowLayoutPanel();
                this.activeSessions.AutoSize = true;
                this.activeSessions.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                this.activeSessions.Dock = DockStyle.Fill;
                this.activeSessions.BackColor = Color.Transparent;

                this.activeSessions.Padding = new Padding(0);
                this.activeSessions.Margin = new Padding(0);

                foreach (var sessionButton in this.sessionButtons)
                {
                    sessionButton.MouseEnter += giantToolbar_MouseEnter;
                    sessionButton.MouseLeave += giantToolbar_MouseLeave;
                    this.activeSessions.Controls.Add(sessionButton);
                }

                this.buttonFlowPanel.Controls.Add(this.activeSessions);
                this.activeSessions.Visible = false;

                // In DesktopLockMode this becomes a NormalButton instead of a RightButton; lock
                // mode also hides Home, Restore, Maximise and the session buttons later.
                this.CtrlAltDel_Button = new ToolbarButton(this.globalSettings.DesktopLockMode ? ButtonTypes.NormalButton : ButtonTypes.RightButton, String.Format(CultureInfo.CurrentUICulture, Resources.CtrlAltDelButtonLabel), String.Format(CultureInfo.CurrentUICulture, Resources.CtrlAltDelButtonTooltip), Resources._000_CtrlAltDel_h32bit_49x45, Resources._000_CtrlAltDelHover_h32bit_49x45);
                this.CtrlAltDel_Button.ButtonClick += delegate(object b, EventArgs e)
                {
                    TraceInformation("CommonToolbar: CommonToolbar: CtrlAltDel button clicked.");
                    OnCtrlAltDelClicked();
                };
                this.CtrlAltDel_Button.MouseEnter += giantToolbar_MouseEnter;
                this.CtrlAltDel_Button.MouseLeave += giantToolbar_MouseLeave;
                this.buttonFlowPanel.Controls.Add(this.CtrlAltDel_Button);
                // Each optional button's visibility comes from the toolbar option named in quotes.
                // A hidden button adds nothing to MaxWidth.
                this.CtrlAltDel_Button.Visible = this.globalSettings.Toolbar.IsOptionEnabled("Lock");

                this.Preferences_Button = new ToolbarButton(ButtonTypes.NormalButton, String.Format(CultureInfo.CurrentUICulture, Resources.PreferencesButtonLabel), String.Format(CultureInfo.CurrentUICulture, Resources.PreferencesButtonTooltip), Resources._000_Preferences_h32bit_49x45, Resources._000_PreferencesHover_h32bit_49x45);
                this.Preferences_Button.ButtonClick += delegate(object b, EventArgs e)
                {
                    TraceInformation("CommonToolbar: CommonToolbar: Preferences button clicked.");
                    OnPrefsButtonClicked();
                };
                this.Preferences_Button.MouseEnter += giantToolbar_MouseEnter;
                this.Preferences_Button.MouseLeave += giantToolbar_MouseLeave;
                this.buttonFlowPanel.Controls.Add(this.Preferences_Button);
                this.Preferences_Button.Visible = this.globalSettings.Toolbar.IsOptionEnabled("Preferences");

                this.Usb_Button = new ToolbarButton(ButtonTypes.NormalButton, String.Format(CultureInfo.CurrentUICulture, Resources.UsbButtonLabel), String.Format(CultureInfo.CurrentUICulture, Resources.UsbButtonTooltip), Resources._000_USBDropDown_h32bit_49x45, Resources._000_USBHoverDropDown_h32bit_49x45);
                this.Usb_Button.ButtonClick += delegate(object b, EventArgs e)
                {
                    TraceInformation("CommonToolbar: CommonToolbar: USB button clicked.");
                    // Clicks arriving within 100 ms after IgnoreFastUSBClick are dropped.
                    if (!this.suppressUSBClick)
                    {
                        OnUsbButtonClicked();
                    }
                };
                this.Usb_Button.MouseEnter += giantToolbar_MouseEnter;
                this.Usb_Button.MouseLeave += giantToolbar_MouseLeave;
                this.buttonFlowPanel.Controls.Add(this.Usb_Button);
                // Starts hidden. Only UsbButtonVisible shows it, and only when the Usb option is
                // on.
                this.Usb_Button.Visible = false;

                this.Restore_Button = new ToolbarButton(ButtonTypes.NormalButton, String.Format(CultureInfo.CurrentUICulture, Resources.WindowButtonLabel), String.Format(CultureInfo.CurrentUICulture, Resources.WindowButtonTooltip), Resources._000_Restore_h32bit_49x45, Resources._000_RestoreHover_h32bit_49x45);
                this.Restore_Button.ButtonClick += delegate(object b, EventArgs e)
                {
                    TraceInformation("CommonToolbar: CommonToolbar: Restore button clicked.");
                    CollapseToolbar();
                    OnRestoreButtonClicked();
                };
                this.Restore_Button.MouseEnter += giantToolbar_MouseEnter;
                this.Restore_Button.MouseLeave += giantToolbar_MouseLeave;
                this.buttonFlowPanel.Controls.Add(this.Restore_Button);
                this.Restore_Button.Visible = false;

                this.Maximise_Button = new ToolbarButton(ButtonTypes.NormalButton, String.Format(CultureInfo.CurrentUICulture, Resources.FullScreenButtonLabel), String.Format(CultureInfo.CurrentUICulture, Resources.FullScreenButtonTooltip), Resources._000_FullScreen_h32bit_49x45, Resources._000_FullScreenHover_h32bit_49x45);
                this.Maximise_Button.ButtonClick += delegate(object b, EventArgs e)
                {
                    TraceInformation("CommonToolbar: CommonToolbar: Maximize button clicked.");
                    CollapseToolbar();
                    OnMaximiseButtonClicked();
                };
                this.Maximise_Button.MouseEnter += giantToolbar_MouseEnter;
                this.Maximise_Button.MouseLeave += giantToolbar_MouseLeave;
                // Only this label is fitted, by shrinking its font until the text is narrower than
                // the button.
                SelectSuitableFont(this.Maximise_Button);

                this.buttonFlowPanel.Controls.Add(this.Maximise_Button);
                this.Maximise_Button.Visible = this.globalSettings.Toolbar.IsOptionEnabled("Fullscreen");

                this.Disconnect_Button = new ToolbarButton(ButtonTypes.NormalButton, String.Format(CultureInfo.CurrentUICulture, Resources.DisconnectButtonLabel), String.Format(CultureInfo.CurrentUICulture, Resources.DisconnectButtonTooltip), Resources._000_Disconnect_h32bit_49x45, Resources._000_DisconnectHover_h32bit_49x45);
                this.Disconnect_Button.ButtonClick += delegate(object b, EventArgs e)
                {
                    TraceInformation("CommonToolbar: CommonToolbar: Disconnect button clicked.");
                    CollapseToolbar();
                    OnDisconnectButtonClicked();
                };
                this.Disconnect_Button.MouseEnter += giantToolbar_MouseEnter;
                this.Disconnect_Button.MouseLeave += giantToolbar_MouseLeave;
                this.buttonFlowPanel.Controls.Add(this.Disconnect_Button);
                this.Disconnect_Button.Visible = this.globalSettings.Toolbar.IsOptionEnabled("Disconnect");

                // The keyboard button is added only when any of the four digitizer flags is set.
                var vi = NativeMethods.GetSystemMetrics(SM_DIGITIZER);
                if ((vi & 0x0F) != 0)
                {
                    TraceInformation("CommonToolbar: CommonToolbar: touch-enable device.");


                    // LocalVirtualKeyboard Control
                    this.LocalVirtualKeyboard_Button = new ToolbarButton(ButtonTypes.NormalButton, String.Format(CultureInfo.CurrentUICulture, Resources.VirtualKeyboardButtonLabel), null, Resources._000_Keyboard_h32bit_49x45, Resources._000_KeyboardHover_h32bit_49x45);

                    this.LocalVirtualKeyboard_Button.ButtonClick += delegate(object b, EventArgs e)
                    {
                        TraceInformation("CommonToolbar: CommonToolbar: LocalVirtualKeyboard ButtonClick delegate.");
                        CollapseToolbar();
                        OnLocalVirtualKeyboardButtonClicked();
                    };
                    this.LocalVirtualKeyboard_Button.MouseEnter += giantToolbar_MouseEnter;
                    this.LocalVirtualKeyboard_Button.MouseLeave += giantToolbar_MouseLeave;
                    this.buttonFlowPanel.Controls.Add(this.LocalVirtualKeyboard_Button);

                }

                //ConnectionDetails Control
                try
                {
                    // Any exception here leaves ConnectionDetails_Button null, which UpdateIcon
                    // and UpdateConnectionDetailsButton check for.
                    if (this.globalSettings.Toolbar.IsOptionEnabled("Connection"))
                    {
                        this.ConnectionDetails_Button = CreateConnectionDetailsButton();
                        this.buttonFlowPanel.Controls.Add(this.ConnectionDetails_Button);
                        // Stays hidden until ShowConnectionDetailsButton is called.
                        this.ConnectionDetails_Button.Visible = false;
                    }
                }
                catch (Exception ex)
                {
                    TraceError("CommonToolbar: CommonToolbar: Got an exception when reading registry: " + ex.Message);
                }

                // Shortcut is added last, so it comes last in flow order.
                this.Shortcut_Button = new ToolbarButton(ButtonTypes.RightButton, String.Format(CultureInfo.CurrentUICulture, Resources.ShortcutButtonLabel), String.Format(CultureInfo.CurrentUICulture, Resources.ShortcutButtonTooltip), Resources._000_Shortcut_h32bit_49x45, Resources._000_ShortcutHover_h32bit_49x45);
                Shortcut_Button.ButtonClick += delegate(object b, EventArgs e)
                {
                    TraceInformation("CommonToolbar: CommonToolbar: Shortcut ButtonClick delegate.");
                    OnWindowsShortcutButtonClicked();
                };
                Shortcut_Button.MouseEnter += giantToolbar_MouseEnter;
                this.Shortcut_Button.MouseLeave += giantToolbar_MouseLeave;
                this.buttonFlowPanel.Controls.Add(Shortcut_Button);

                this.Controls.Add(this.buttonFlowPanel);

                // With AutoScaleMode.Dpi, CurrentAutoScaleDimensions.Width is the current DPI; for
                // example, 120 gives 1.25.
                this._InitialCustomScale = this.CurrentAutoScaleDimensions.Width / DpiConstants.DEFAULT_DPI_96;
                // Reading Handle creates the window if it does not exist yet, which also runs
                // OnHandleCreated.
                this._CustomScale = NativeMethods.GetDpiForWindow(this.Handle) / (float)DpiConstants.DEFAULT_DPI_96;
                TraceInformation("DPI: [InitialScale: {0}, CurrentScale: {1}]", this._InitialCustomScale, this._CustomScale);
            }
        }

        /// <summary>
        /// Requires the Connection option to have been on, because ConnectionDetails_Button is used
        /// here without a null check. p is in screen coordinates.
        /// </summary>
        public bool IsMouseClickInsideCSIToolbarIcon(Point p)
        {
            TraceInformation("CommonToolbar: IsMouseClickInsideCSIToolbarIcon");
            return ConnectionDetails_Button.RectangleToScreen(ConnectionDetails_Button.ClientRectangle).Contains(p);
        }

        /// <summary>
        /// Sets which of Home, Restore, Maximise and the session buttons show for the current mode,
        /// then repositions because the visible width changed. Lock mode hides them all. With the
        /// Fullscreen option off, their visibility is left as it is. Otherwise Windowed shows
        /// Maximise and Fullscreen shows Restore.
        /// </summary>
        void ToggleToolbarRestoreMaximizeActiveButtons()
        {
            if (this.globalSettings.DesktopLockMode)
            {
                TraceInformation("CommonToolbar: DesktopLockMode true.");
                this.Restore_Button.Visible = false;
                this.Maximise_Button.Visible = false;
                this.Home_Button.Visible = false;

                foreach (var sessionButton in this.sessionButtons)
                {
                    sessionButton.Visible = false;
                }
            }
            else if (!this.globalSettings.Toolbar.IsOptionEnabled("Fullscreen"))
            {
                TraceInformation("CommonToolbar: Fullscreen option disabled.");
            }
            else if (this.commonToolBarMode == CommonToolBarModes.Windowed)
            {
                TraceInformation("CommonToolbar: CommonToolBarMode.Set: Windowed.");
                this.Restore_Button.Visible = false;
                this.Maximise_Button.Visible = true;
            }
            else if (this.commonToolBarMode == CommonToolBarModes.Fullscreen)
            {
                TraceInformation("CommonToolbar: CommonToolBarMode.Set: Fullscreen.");
                this.Restore_Button.Visible = true;
                this.Maximise_Button.Visible = false;
            }

            // Applies in every branch, so in lock mode the session panel can be visible while its
            // buttons are hidden.
            this.activeSessions.Visible = (this.commonToolBarMode == CommonToolBarModes.Fullscreen);

            this.RepositionBar();

            this.Invalidate(true);
        }


        /// <summary>
        /// Only a real change of mode updates the buttons; setting the same value does nothing
        /// beyond tracing.
        /// </summary>
        public CommonToolBarModes CommonToolBarMode
        {
            get
            {
                return this.commonToolBarMode;
            }
            set
            {
                TraceInformation("CommonToolbar: CommonToolBarMode.Set: Entry.");

                if (value != this.commonToolBarMode)
                {
                    TraceInformation("CommonToolbar: CommonToolBarMode.Set: Setting.");
                    // Stored before the update, so a RepositionBar inside it sees the new mode and
                    // does not set it again.
                    this.commonToolBarMode = value;

                    this.ToggleToolbarRestoreMaximizeActiveButtons();
                }
            }
        }


        /// <summary>
        /// Width used for the clip region: the visible buttonFlowPanel controls plus, when the
        /// session panel shows, its visible buttons. With the session panel hidden, a 55-pixel Home
        /// button and three 49-pixel buttons give 202.
        /// </summary>
        int MaxWidth
        {
            get
            {
                int width = 0;

                foreach (Control c in buttonFlowPanel.Controls)
                {
                    if (c.Visible)
                    {
                        width += c.Width;
                    }
                }

                // session buttons
                if (activeSessions.Visible)
                {
                    foreach (Control c in activeSessions.Controls)
                    {
                        if (c.Visible)
                        {
                            width += c.Width;
                        }
                    }
                }
                return width;
            }
        }

        /// <summary>
        /// Enables or disables both window-mode buttons together; their visibility is left to the
        /// mode logic.
        /// </summary>
        public void DisableMaximizeRestoreButtons(bool disable)
        {
            Maximise_Button.Enabled = !disable;
            Restore_Button.Enabled = !disable;
        }


        /// <summary>
        /// Builds the Connection Details button with the _4 image for both states, the same pair
        /// UpdateIcon uses for EXCELLENT. Its click and hover are wired like the other buttons.
        /// </summary>
        ToolbarButton CreateConnectionDetailsButton()
        {
            var button = new ToolbarButton(ButtonTypes.NormalButton, String.Format(CultureInfo.CurrentUICulture, Resources.ConnectionDetailsButtonLabel),
                                           String.Format(CultureInfo.CurrentUICulture, Resources.ConnectionDetailsButtonTooltip), Resources._000_ConnectionDetails_h32bit_49x45_4,
                                           Resources._000_ConnectionDetails_h32bit_49x45_4);

            button.ButtonClick += delegate
            {
                TraceInformation("CommonToolbar: CommonToolbar: Connection Details ButtonClick delegate.");
                OnConnectionDetailsButtonClicked();
            };
            button.MouseEnter += giantToolbar_MouseEnter;
            button.MouseLeave += giantToolbar_MouseLeave;
            return button;

        }

        /// <summary>
        /// Swaps the image pair for the given score. Scores other than these five leave the image
        /// unchanged, and nothing happens when the button was never created.
        /// </summary>
        public void UpdateIcon(ConnectionStrengthScore score)
        {
            if (ConnectionDetails_Button != null)
            {
                if (score == ConnectionStrengthScore.CONNECTION_STRENGTH_INDICATOR_SCORE_POOR)
                {
                    ConnectionDetails_Button.UpdateImage(Resources._000_ConnectionDetails_h32bit_49x45_1,
                                                         Resources._000_ConnectionDetails_h32bit_49x45_1);
                }

                if (score == ConnectionStrengthScore.CONNECTION_STRENGTH_INDICATOR_SCORE_FAIR)
                {
                    ConnectionDetails_Button.UpdateImage(Resources._000_ConnectionDetails_h32bit_49x45_2,
                                                         Resources._000_ConnectionDetails_h32bit_49x45_2);
                }

                if (score == ConnectionStrengthScore.CONNECTION_STRENGTH_INDICATOR_SCORE_GOOD)
                {
                    ConnectionDetails_Button.UpdateImage(Resources._000_ConnectionDetails_h32bit_49x45_3,
                                                         Resources._000_ConnectionDetails_h32bit_49x45_3);
                }
                if (score == ConnectionStrengthScore.CONNECTION_STRENGTH_INDICATOR_SCORE_EXCELLENT)
                {
                    ConnectionDetails_Button.UpdateImage(Resources._000_ConnectionDetails_h32bit_49x45_4,
                                                         Resources._000_ConnectionDetails_h32bit_49x45_4);
                }
                if (score == ConnectionStrengthScore.CONNECTION_STRENGTH_INDICATOR_SCORE_INTERRUPTED)
                {
                    ConnectionDetails_Button.UpdateImage(Resources._000_ConnectionDetails_h32bit_49x45_5,
                                                         Resources._000_ConnectionDetails_h32bit_49x45_5);
                }
            }
        }

        /// <summary>
        /// Sets the tooltip and the enabled state together; does nothing when the button was never
        /// created.
        /// </summary>
        public void UpdateConnectionDetailsButton(string toolTipText, bool enable)
        {
            if (ConnectionDetails_Button != null)
            {
                ConnectionDetails_Button.UpdateToolTip(toolTipText);
                ConnectionDetails_Button.Enabled = enable;
            }
        }

        /// <summary>
        /// Live list behind SessionButtons; adding or removing items changes activeSessions through
        /// SessionButtons_ListChanged.
        /// </summary>
        readonly ObservableList<ToolbarButton> sessionButtons = new ObservableList<ToolbarButton>();

        /// <summary>
        /// Hides both forms, and from then on hides them again whenever something makes them
        /// visible. The handlers are added on each call and never removed.
        /// </summary>
        public void AlwaysHideToolbar()
        {
            TraceInformation("Disabling toolbar visibility.");

            this._AlwaysHideToolbar = true;
            this.HideToolbar();

            this.VisibleChanged += (s, e) =>
            {
                if (this.Visible)
                {
                    this.Visible = false;
                }
            };
            this.gripBar.VisibleChanged += (s, e) =>
            {
                if (this.gripBar.Visible)
                {
                    this.gripBar.Visible = false;
                }
            };
        }

        /// <summary>
        /// Applies _CustomScale. It resizes the window to the last DPI-suggested size, then lets
        /// each ToolbarButton directly inside buttonFlowPanel or activeSessions rescale itself.
        /// Requests made while hidden are dropped rather than queued, so ShowToolbar calls this on
        /// the first show. Layout is suspended so the panels reflow once at the end.
        /// </summary>
        public void PerformCustomScale()
        {
            using (TraceEntryExit())
            {
                TraceInformation("Performing custom scaling: [Scale: {0}, InitialScale: {1}]", this._CustomScale, this._InitialCustomScale);

                if (!this.Visible)
                {
                    TraceInformation("    Ignoring custom scale request, since the control is not visible");
                    return;
                }

                if (this._CustomScaleInProgress)
                {
                    TraceInformation("    Ignoring custom scale request, since one is already in progress.");
                    return;
                }

                this._CustomScaleInProgress = true;
                this.SuspendLayout();

                TraceInformation("    Size before scaling = {0}", this.Size);
                // Only size is applied. Flags SWP_NOMOVE, SWP_NOZORDER and SWP_NOACTIVATE keep the
                // position, stacking order and focus unchanged. Before any DPI change has saved a
                // rectangle, the size stays as it is.
                if (!this._CustomScaleNewWindowSize.IsEmpty)
                {
                    NativeMethods.SetWindowPos(this.Handle, IntPtr.Zero, 0, 0, this._CustomScaleNewWindowSize.Width, this._CustomScaleNewWindowSize.Height, SetWindowPosFlags.SWP_NOMOVE | SetWindowPosFlags.SWP_NOZORDER | SetWindowPosFlags.SWP_NOACTIVATE);
                }

                TraceInformation("    Size after scaling = {0}", this.Size);

                // activeSessions is not a ToolbarButton, so it is skipped here and its buttons are
                // scaled in the next loop.
                foreach (Control c in this.buttonFlowPanel.Controls)
                {
                    var toolbarButton = c as ToolbarButton;
                    if (toolbarButton != null)
                    {
                        toolbarButton.PerformCustomScale(this._CustomScale, this._InitialCustomScale);
                    }
                }

                foreach (Control c in this.activeSessions.Controls)
                {
                    var toolbarButton = c as ToolbarButton;
                    if (toolbarButton != null)
                    {
                        toolbarButton.PerformCustomScale(this._CustomScale, this._InitialCustomScale);
                    }
                }

                this.ResumeLayout();
                this.Invalidate();

                this._CustomScaleInProgress = false;
            }
        }

        /// <summary>
        /// Places the toolbar and grip after a width or screen change. The grip's X comes from the
        /// saved fractional offset if there is one, else from its remembered position relative to
        /// the parent, else it is centred. The toolbar is then shifted from centred just enough for
        /// the grip to lie within its horizontal span. Example: a centred toolbar at X 100, 300
        /// wide, and a grip 188 wide at X 250 give 438 &gt; 400, so the toolbar moves to X 138.
        /// </summary>
        public void RepositionBar()
        {
            // Only the width of the clip changes, so a bar that is up or half-slid keeps its
            // visible slice.
            this.clippingRegionRect.Width = MaxWidth;
            Region = new Region(clippingRegionRect);

            this.SetToolBarScreen();

            var newLoc = this.ToolbarCenteredPosition();
            var gripLoc = this.GripbarCenteredPosition();

            // ToolBarScreen is null unless the parent is full screen.
            var isWindowedMode = (this.ToolBarScreen == null);
            var screenLocation = isWindowedMode ? parentDisplay.Location : this.ToolBarScreen.Bounds.Location;

            if (isWindowedMode)
            {
                // int.MinValue is treated as a relative position the grip has not recorded.
                if (gripBar.WindowedRelativeYToParent != int.MinValue)
                {
                    gripLoc.Y = screenLocation.Y + gripBar.WindowedRelativeYToParent;
                }

                // This assignment re-enters RepositionBar once through the mode setter; the inner
                // call finds the mode already set and goes straight through.
                if (this.CommonToolBarMode == CommonToolBarModes.Unknown)
                    this.CommonToolBarMode = CommonToolBarModes.Windowed;

                // The saved fractional offset wins over the remembered relative position.
                if (this.perDesktopSettings.MiniToolbarOffset.HasValue)
                {
                    gripLoc.X = this.GetTagPosFromOffset(this.perDesktopSettings.MiniToolbarOffset.Value);
                }
                else if (gripBar.WindowedRelativeXToParent != int.MinValue)
                {
                    gripLoc.X = screenLocation.X + gripBar.WindowedRelativeXToParent;
                }

                if (gripLoc.X < newLoc.X)
                {
                    // Push the low edge over...
                    Location = new Point(gripLoc.X, newLoc.Y);
                }
                else if (gripLoc.X + gripBar.Width > newLoc.X + Width)
                {
                    // Hug the high edge of the grip bar...
                    Location = new Point(gripLoc.X + this.gripBar.Width - Width, newLoc.Y);
                }
                else
                {
                    Location = newLoc;
                }
            }
            else
            {
                if (gripBar.FullscreenRelativeYToParent != int.MinValue)
                {
                    gripLoc.Y = screenLocation.Y + gripBar.FullscreenRelativeYToParent;
                }

                if (this.CommonToolBarMode == CommonToolBarModes.Unknown)
                    this.CommonToolBarMode = CommonToolBarModes.Fullscreen;

                if (this.perDesktopSettings.GTBTagOffset.HasValue)
                {
                    gripLoc.X = this.GetTagPosFromOffset(this.perDesktopSettings.GTBTagOffset.Value);
                }
                else if (gripBar.FullscreenRelativeXToParent != int.MinValue)
                {
                    gripLoc.X = screenLocation.X + gripBar.FullscreenRelativeXToParent;
                }

                // Only in full screen: if the grip would end past the parent's right edge, both
                // the toolbar and the grip are centred on the parent instead.
                if (gripLoc.X + gripBar.Width > parentDisplay.Bounds.X + parentDisplay.Width)
                {
                    // Re-centre the toolbar and the grip bar
                    Location = new Point(parentDisplay.Bounds.X + (parentDisplay.Width - Width) / 2, newLoc.Y);
                    gripLoc.X = parentDisplay.Bounds.X + (parentDisplay.Width - gripBar.Width) / 2;
                }
                else if (gripLoc.X < newLoc.X)
                {
                    // Push the low edge over...
                    Location = new Point(gripLoc.X, newLoc.Y);
                }
                else if (gripLoc.X + gripBar.Width > newLoc.X + Width)
                {
                    // Hug the high edge of the grip bar...
                    Location = new Point(gripLoc.X + this.gripBar.Width - Width, newLoc.Y);
                }
                else
                {
                    Location = newLoc;
                }
            }

            // While shown, the grip hangs directly below the toolbar's bottom, overriding any
            // remembered Y.
            if (Visible)
                gripLoc.Y = Bounds.Bottom;

            if (gripBar != null && !gripBar.IsDisposed)
            {
                gripBar.Location = gripLoc;
            }
        }

        /// <summary>
        /// Returns the top-left corner for a toolbar centred on the full-screen monitor, or on the
        /// parent in windowed mode. With the grip up, the toolbar sits its full height above the
        /// top edge, so none of it shows; with the grip down, its top is on the edge. Example: a
        /// monitor at X 0, 1920 wide, and a toolbar 400 wide give X 760.
        /// </summary>
        internal Point ToolbarCenteredPosition()
        {
            if (this.ToolBarScreen != null)
            {
                return new Point(
                    this.ToolBarScreen.Bounds.X + (this.ToolBarScreen.Bounds.Width - Width) / 2,
                    this.ToolBarScreen.Bounds.Y - ((GripBarDown) ? 0 : Height));
            }

            var screenPoint = this.parentDisplay.PointToScreen(this.parentDisplay.ClientRectangle.Location);

            return new Point(parentDisplay.Location.X + (parentDisplay.Width - Width) / 2, screenPoint.Y - ((GripBarDown) ? 0 : Height));
        }

        /// <summary>
        /// Same as the parameterless version, but for a given monitor; null means windowed
        /// placement over the parent.
        /// </summary>
        internal Point ToolbarCenteredPosition(Screen screen)
        {
            if (screen != null)
            {
                return new Point(screen.Bounds.X + (screen.Bounds.Width - Width) / 2,
                    screen.Bounds.Y - ((GripBarDown) ? 0 : Height));
            }

            var screenPoint = this.parentDisplay.PointToScreen(this.parentDisplay.ClientRectangle.Location);

            return new Point(parentDisplay.Location.X + (parentDisplay.Width - Width) / 2, screenPoint.Y - ((GripBarDown) ? 0 : Height));
        }

        /// <summary>
        /// Returns the open position regardless of GripBarDown; the slide timer works from here.
        /// </summary>
        internal Point ToolbarCenteredDownPosition()
        {
            if (this.ToolBarScreen != null)
            {
                return new Point(
                                      this.ToolBarScreen.Bounds.X + (this.ToolBarScreen.Bounds.Width - Width) / 2,
                                      this.ToolBarScreen.Bounds.Y);
            }

            var screenPoint = this.parentDisplay.PointToScreen(this.parentDisplay.ClientRectangle.Location);
            return new Point(parentDisplay.Location.X + (parentDisplay.Width - Width) / 2, screenPoint.Y);
        }

        /// <summary>
        /// Returns where a centred grip would sit: on the monitor's top edge, or at the top of the
        /// parent's client area.
        /// </summary>
        internal Point GripbarCenteredPosition()
        {
            if (this.ToolBarScreen != null)
            {
                return new Point(
                                      this.ToolBarScreen.Bounds.X + (this.ToolBarScreen.Bounds.Width - gripBar.Width) / 2,
                                      this.ToolBarScreen.Bounds.Y);
            }

            var screenPoint = this.parentDisplay.PointToScreen(this.parentDisplay.ClientRectangle.Location);
            return new Point(parentDisplay.Location.X + (parentDisplay.Width - gripBar.Width) / 2, screenPoint.Y);
        }

        /// <summary>
        /// Edges of this window's current bounds, tagged "Window".
        /// </summary>
        public IEnumerable<Edge> GetEdges()
        {
            List<Edge> edges = new List<Edge>();

            Edge.AddEdges(edges, new Rectangle(this.Location, this.Size), true, "Window");

            return edges;
        }


        /// <summary>
        /// Returns null unless the parent is full screen (Maximized, or minimized from it), and
        /// null means the toolbar is in windowed mode. The setter follows the same rule and ignores
        /// assignments made in the other states, so it raises no change event then.
        /// </summary>
        public Screen ToolBarScreen
        {
            get
            {
                if (this.parentDisplay.InternalWindowState != InternalWindowStates.Maximized &&
                    this.parentDisplay.InternalWindowState != InternalWindowStates.MinimizedFromMaximized)
                    return null;

                return this._toolBarScreen;
            }
            // Raises ToolBarScreenChanged on every accepted assignment, even when the value is
            // unchanged.
            private set
            {
                if (this.parentDisplay.InternalWindowState == InternalWindowStates.Maximized ||
                    this.parentDisplay.InternalWindowState == InternalWindowStates.MinimizedFromMaximized)
                {
                    this._toolBarScreen = value;
                    OnToolBarScreenChanged();
                }
            }
        }

        public event EventHandler ToolBarScreenChanged;

        void OnToolBarScreenChanged()
        {
            if (ToolBarScreenChanged != null)
            {
                ToolBarScreenChanged(this, EventArgs.Empty);
            }
        }

        internal bool FirstTimeDone
        {
            get { return this.firstTimeDone; }
        }

        /// <summary>
        /// Shows the bar fully slid up, with the grip at the top edge, ready to slide down.
        /// Clearing showing lets the next AnimateGiantBar(true) run even if the last request was
        /// also to show. ForceRedraw repeats the placement even when the bar is already shown;
        /// otherwise a visible or disposed form is left alone.
        /// </summary>
        public void ShowToolbar(bool ForceRedraw)
        {
            using (TraceEntryExit())
            {
                if (this._AlwaysHideToolbar)
                {
                    TraceInformation("Toolbar functionality is not enabled.  It will not be shown.");
                    return;
                }

                if (!ForceRedraw && (Visible || IsDisposed))
                {
                    //Not sure why, but sometimes UpdatedLayer gets called multiple times
                    TraceInformation("Ignore showing the toolbar.");
                    return;
                }


                // Hide the toolbar at this time.  We will show it shortly after all calculations are done.
                // This prevents the toolbar from flashing at (2, 2)
                this.showing = false;

                this.SetToolBarScreen();

                // The centred position is the up position unless the grip is already down.
                this.Location = this.ToolbarCenteredPosition();

                // Now place the tag centred under the toolbar
                if (this.ToolBarScreen != null)
                {
                    var gripLoc = this.ToolBarScreen.Bounds.X + (this.ToolBarScreen.Bounds.Width - gripBar.Width) / 2;

                    // A saved fractional offset overrides the centred grip position.
                    if (this.perDesktopSettings.GTBTagOffset.HasValue)
                    {
                        gripLoc = this.GetTagPosFromOffset(this.perDesktopSettings.GTBTagOffset.Value);
                    }

                    gripBar.Location = new Point(gripLoc, this.ToolBarScreen.Bounds.Y);
                }
                else
                {
                    var gripLoc = Location.X + (Width - gripBar.Width) / 2;

                    if (this.perDesktopSettings.MiniToolbarOffset.HasValue)
                    {
                        gripLoc = this.GetTagPosFromOffset(this.perDesktopSettings.MiniToolbarOffset.Value);
                    }

                    // In windowed mode the grip's top is at the top of the parent's client area.
                    this.gripBar.Location = new Point(gripLoc, this.parentDisplay.PointToScreen(this.parentDisplay.ClientRectangle.Location).Y);
                }

                this.animating = false;
                this.gripBar.SetRelativeLocationToParent();

                // Hide the toolbar at the start of the animation
                clippingRegionRect = new Rectangle(0, Height, this.MaxWidth, 0);
                // A zero-height slice at the form's bottom, so the form shows nothing until the
                // slide reveals it.
                Region = new Region(clippingRegionRect);

                try
                {
                    // Shown with the grip form as owner. Any exception from Show is swallowed, and
                    // the rest of the method still runs.
                    Show(gripBar);
                }
                catch { }

                if (this.firstTimeDone == false)
                {
                    this.firstTimeDone = true;
                    // The form has just been shown, so the visibility check in PerformCustomScale
                    // passes.
                    this.PerformCustomScale();

                    // Workaround for 5.6 HFX005 issue (ICO-12650)
                    // At content negotiation the USB button goes over the max-restore button.
                    // This logic prevents that.
                    var usbIndex = this.buttonFlowPanel.Controls.GetChildIndex(this.Usb_Button);
                    var maxIndex = this.buttonFlowPanel.Controls.GetChildIndex(this.Maximise_Button);
                    if (usbIndex > maxIndex)
                    {
                        TraceInformation("CommonToolbar, ShowToolbar, forcing 'Device' button to show up ahead of 'Full-screen'");
                        this.buttonFlowPanel.Controls.SetChildIndex(this.Usb_Button, maxIndex);
                        this.buttonFlowPanel.Controls.SetChildIndex(this.Maximise_Button, usbIndex);
                    }

                    // Following lines position the tag bar correctly depending on the mouse cursor position
                    // set to true to ensue we are in down state but then set to false to start off.
                    this.GripBarDown = true;
                    // The setter acts only on a change and gripBarDown starts false, so setting
                    // false alone would leave the grip image unset; going through true forces the
                    // up-state image to load.
                    this.GripBarDown = false;
                }

                this.gripBar.Visible = true;

                this.Refresh();
                this.gripBar.Refresh();

                TraceInformation("CommonToolbar, ShowToolbar, Notify USB Manager that ica client is connected");
                parentDisplay.m_evtHandleClientConnected.Set();
            }
        }

        /// <summary>
        /// Hides the grip form first, then this form; the slide state is left unchanged.
        /// </summary>
        public void HideToolbar()
        {
            TraceInformation("CommonToolbar: HideToolbar: Entry.");

            this.gripBar.Hide();
            Hide();
        }

        /// <summary>
        /// Starts a slide down (show is true) or up. Requests made during a slide, or in the
        /// current direction, are ignored. The Tick handler turns each timer value into the visible
        /// height, and Finished clears animating.
        /// </summary>
        void AnimateGiantBar(bool show)
        {
            if (this.animating)
                return;

            if (this.showing == show)
                return;

            this.showing = show;

            if (show)
            {
                // Making the bar visible means updating the thumbnail
                this.UpdateDesktopWallpaper();
                // Only opening refreshes the wallpaper thumbnail on Home and calls the parent's
                // fetchThumbnail.
                this.parentDisplay.fetchThumbnail();

                toolBarVaryTimer.SetEasingFunction(VaryTimer.EaseInSqr);
            }
            else
            {
                toolBarVaryTimer.SetEasingFunction(VaryTimer.EaseOutSqr);
            }

            toolBarVaryTimer.Start();
            animating = true;
        }

        /// <summary>
        /// Down means open. The setter only swaps the grip image, and only on a change; sliding is
        /// started separately.
        /// </summary>
        internal bool GripBarDown
        {
            get { return gripBarDown; }

            private set
            {
                if (value != gripBarDown)
                {
                    gripBarDown = value;

                    if (gripBarDown)
                    {
                        this.gripBar.gripBarImage.Image = Resources._025_GrabBarUp90__h32bit_188x16whiteblocks;
                    }
                    else
                    {
                        this.gripBar.gripBarImage.Image = Resources._025_GrabBarDown90__h32bit_188x16whiteblocks;
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the bar from a grip click; a click that ends a drag which moved the grip is
        /// ignored. CollapseToolbar also uses this to close the bar.
        /// </summary>
        private void giantToolbar_MouseClick(object sender, EventArgs e)
        {
            if (this.gripBar.MovedWhilstDragging == true)
            {
                return;
            }

            GripBarDown = !GripBarDown;

            if (GripBarDown)
            {
                AnimateGiantBar(true);
                Focus();
            }
            else
            {
                AnimateGiantBar(false);
            }
        }

        /// <summary>
        /// Saves the grip position as a 0 to 65536 fraction, under the windowed or the full-screen
        /// setting for the current mode.
        /// </summary>
        void gripBar_MoveFinished(object sender, EventArgs e)
        {
            if (ToolBarScreen == null)
            {
                perDesktopSettings.MiniToolbarOffset = GetTagOffset();
            }
            else
            {
                perDesktopSettings.GTBTagOffset = GetTagOffset();
            }
        }

        /// <summary>
        /// A user close is cancelled so the toolbar survives; closing for other reasons, such as
        /// application exit, goes ahead.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            TraceInformation("CommonToolbar: OnFormClosing: Entry.");

            if (e.CloseReason == CloseReason.UserClosing)
            {
                TraceInformation("CommonToolbar: OnFormClosing: User closed form.");
                e.Cancel = true;
            }

            base.OnFormClosing(e);
        }

        /// <summary>
        /// Places the toolbar so that heightShown rows show below toolBarLocation.Y, with the grip
        /// hanging under them. The form moves up by the hidden height, and the clip keeps its
        /// bottom rows. Example: Height 60 and heightShown 15 give heightHidden 45, the form's top
        /// at Y minus 45, clip rows 45 to 60, and the grip at Y plus 15.
        /// </summary>
        void SetSlidePosition(Point toolBarLocation, int heightShown)
        {
            // Brings the grip back if it was hidden while the toolbar is visible.
            if (!this.gripBar.Visible && Visible)
            {
                this.gripBar.Enabled = true;
                this.gripBar.Show(this.parentDisplay);
            }


            // Clamped so that values above Height never make heightHidden negative.
            heightShown = Math.Min(heightShown, Height);
            var heightHidden = Height - heightShown;

            Location = new Point(toolBarLocation.X, toolBarLocation.Y - heightHidden);
            this.gripBar.Location = new Point(this.gripBar.Location.X, Location.Y + Height);

            this.gripBar.SetRelativeLocationToParent();

            clippingRegionRect = new Rectangle(0, heightHidden, this.MaxWidth, heightShown);
            Region = new Region(clippingRegionRect);
        }

        /// <summary>
        /// One slide step. It takes the open position and shifts it so the grip stays within the
        /// toolbar's span, as RepositionBar does but without the right-edge recentring. It then
        /// reveals e.Val times Height rows. The slide stops once the form is hidden.
        /// </summary>
        void GiantToolbarVaryTimer_Tick(object sender, VaryTimerTickEventArgs e)
        {
            if (!Visible)
            {
                toolBarVaryTimer.Stop();
                return;
            }

            var toolBarLocation = this.ToolbarCenteredDownPosition();

            var tagLocation = this.gripBar.Location;
            var isWindowedMode = (this.ToolBarScreen == null);
            // Grip positions are rebuilt from its recorded offsets to the parent or monitor, so a
            // parent that moves during the slide is followed.
            var screenLocation = isWindowedMode ? parentDisplay.Location : this.ToolBarScreen.Bounds.Location;

            if (isWindowedMode)
            {
                if (gripBar.WindowedRelativeXToParent != int.MinValue)
                {
                    tagLocation.X = screenLocation.X + gripBar.WindowedRelativeXToParent;
                }
                if (gripBar.WindowedRelativeYToParent != int.MinValue)
                {
                    tagLocation.Y = screenLocation.Y + gripBar.WindowedRelativeYToParent;
                }
            }
            else
            {
                if (gripBar.FullscreenRelativeXToParent != int.MinValue)
                {
                    tagLocation.X = screenLocation.X + gripBar.FullscreenRelativeXToParent;
                }
                if (gripBar.FullscreenRelativeYToParent != int.MinValue)
                {
                    tagLocation.Y = screenLocation.Y + gripBar.FullscreenRelativeYToParent;
                }
            }

            if (tagLocation.X < toolBarLocation.X)
            {
                // Push the low edge over...
                toolBarLocation = new Point(tagLocation.X, toolBarLocation.Y);
            }
            else if (tagLocation.X + gripBar.Width > toolBarLocation.X + Width)
            {
                // Hug the high edge of the grip bar...
                toolBarLocation = new Point(tagLocation.X + this.gripBar.Width - Width, toolBarLocation.Y);
            }

            // The cast truncates; for example, 0.5 of 45 rows gives 22.
            SetSlidePosition(toolBarLocation, (int)(e.Val * Height));
        }

        /// <summary>
        /// Ends a slide: returns focus to the main window if the toolbar was active, updates the
        /// grip tooltip for the final state, and allows new slides.
        /// </summary>
        void GiantToolbarTimer_Finished(object sender, EventArgs e)
        {
            if (this.IsActiveWindow)
            {
                this.parentDisplay.Focus();
            }

            this.gripBar.UpdateTooltip(this.gripBarDown, this.globalSettings.ShowToolbarOnHover);

            this.animating = false;
        }

        /// <summary>
        /// Set and cleared by the Activated and Deactivate events of both this form and the grip
        /// form.
        /// </summary>
        internal bool IsActiveWindow { get; private set; }

        internal void GiantToolBar_Activated(object sender, EventArgs e)
        {
            IsActiveWindow = true;
        }

        internal void GiantToolBar_Deactivate(object sender, EventArgs e)
        {
            IsActiveWindow = false;
        }

        /// <summary>
        /// Fires when toolbarHideTimer elapses: 7000 ms after the last MouseLeave with no
        /// MouseEnter in between, or after start-up, since the timer begins enabled.
        /// </summary>
        void HideTick(object sender, EventArgs e)
        {
            CollapseToolbar();
        }

        /// <summary>
        /// Chooses the monitor the full-screen toolbar sits on. The order of preference is: the
        /// saved screen if it is still visible inside the parent's region, then the primary screen,
        /// then the first other screen that is visible. The choice is written back to the
        /// per-desktop settings. This only runs in the Maximized or MinimizedFromMaximized states,
        /// and any failure leaves the toolbar in windowed placement.
        /// </summary>
        internal void SetToolBarScreen()
        {
            using (TraceEntryExit())
            {
                try
                {
                    if (parentDisplay.InternalWindowState == InternalWindowStates.Maximized ||
                        this.parentDisplay.InternalWindowState == InternalWindowStates.MinimizedFromMaximized)
                    {
                        // GTBLocation is read only on the first call made in full screen.
                        if (!this.locationInitialized)
                        {
                            if (this.perDesktopSettings.GTBLocation.HasValue)
                            {
                                this.savedScreen = ScreenFromTopLeftPoint(perDesktopSettings.GTBLocation.Value);
                            }
                            this.locationInitialized = true;
                        }

                        if (this.savedScreen != null)
                        {
                            // Monitor bounds are moved into the parent's client coordinates to
                            // test them against its Region.
                            var savedScreenRect = new Rectangle(this.parentDisplay.PointToClient(this.savedScreen.Bounds.Location), this.savedScreen.Bounds.Size);
                            // Without a Region the toolbar falls back to windowed placement but
                            // keeps savedScreen.
                            if (parentDisplay.Region == null)
                            {
                                ToolBarScreen = null;
                            }
                            else if (this.parentDisplay.Region.IsVisible(savedScreenRect))
                            {
                                ToolBarScreen = this.savedScreen;
                            }
                            else
                            {
                                // Clearing savedScreen sends the choice to the fallback search
                                // below.
                                this.savedScreen = null;
                            }
                        }

                        if (this.savedScreen == null)
                        {
                            var primaryScreenRect = new Rectangle(
                                this.parentDisplay.PointToClient(Screen.PrimaryScreen.Bounds.Location),
                                Screen.PrimaryScreen.Bounds.Size);
                            // Region.IsVisible is true if any part of the rectangle overlaps the
                            // region, so a partly covered monitor still counts.
                            if (this.parentDisplay.Region.IsVisible(primaryScreenRect))
                            {
                                ToolBarScreen = Screen.PrimaryScreen;
                            }
                            else
                            {
                                // The order of Screen.AllScreens decides which visible monitor
                                // wins.
                                foreach (var otherScreen in Screen.AllScreens)
                                {
                                    // Not too concerned about alt monitors since we are in windowed mode here
                                    var otherScreenRect = new Rectangle(
                                        this.parentDisplay.PointToClient(otherScreen.Bounds.Location),
                                        otherScreen.Bounds.Size);
                                    if (this.parentDisplay.Region.IsVisible(otherScreenRect))
                                    {
                                        ToolBarScreen = otherScreen;
                                        break;
                                    }
                                }
                            }

                            // Remembers the choice as the saved screen for later calls.
                            this.savedScreen = ToolBarScreen;
                        }

                        if (this.savedScreen != null)
                        {
                            // Persists the chosen monitor's top-left corner, which
                            // ScreenFromTopLeftPoint maps back to a monitor.
                            perDesktopSettings.GTBLocation = this.savedScreen.Bounds.Location;
                        }
                    }
                }
                catch (Exception)
                {
                    ToolBarScreen = null;
                }
            }
        }

        /// <summary>
        /// Takes effect on the next SetToolBarScreen, which keeps it only if it is visible in the
        /// parent's region.
        /// </summary>
        public void SetSavedScreen(Screen s)
        {
            this.savedScreen = s;
        }

        /// <summary>
        /// Maps a saved top-left point to a monitor that overlaps the parent. It returns the first
        /// one containing the point; failing that, the leftmost, with ties going to the topmost;
        /// and the primary monitor if none overlaps. Example: with only monitors at (-1920,0) and
        /// (-1920,-1080), neither holding the point, the one at (-1920,-1080) wins.
        /// </summary>
        internal Screen ScreenFromTopLeftPoint(Point topleft)
        {
            Screen newToolbarScreen = Screen.PrimaryScreen;
            int minX = int.MaxValue;
            int minY = int.MaxValue;
            var relevantScreenList = new List<Screen>();

            foreach (Screen s in Screen.AllScreens)
            {
                if (s.Bounds.IntersectsWith(parentDisplay.Bounds))
                {
                    relevantScreenList.Add(s);
                }
            }

            foreach (Screen s in relevantScreenList)
            {
                if (s.Bounds.Contains(topleft))
                {
                    return s;
                }

                // Equal left edge: the higher monitor is kept.
                if (s.Bounds.Location.X == minX)
                {
                    if (s.Bounds.Location.Y < minY)
                    {
                        minY = s.Bounds.Location.Y;
                        newToolbarScreen = s;
                    }
                }
                else if (s.Bounds.Location.X < minX)
                {
                    minX = s.Bounds.Location.X;
                    minY = s.Bounds.Location.Y;
                    newToolbarScreen = s;
                }
            }
            return newToolbarScreen;
        }

        /// <summary>
        /// In full screen only: picks the monitor under p and reruns the selection.
        /// </summary>
        internal void SaveToolBarScreen(Point p)
        {
            if (this.ToolBarScreen != null)
            {
                Screen newToolbarScreen = Screen.FromPoint(p);
                this.savedScreen = newToolbarScreen;
                this.SetToolBarScreen();
            }
        }

        /// <summary>
        /// Scale for saved grip offsets: 0 puts the grip at the left edge of the area, and 65536 at
        /// the rightmost place where it still fits.
        /// </summary>
        const int TAG_OFFSET_SCALE_POINTS = 65536; // Just happens to be (2 ^ 16)

        /// <summary>
        /// Turns a saved offset back into a screen X for the grip, measured on the full-screen
        /// monitor or on the parent's client area. Out-of-range offsets are clamped first. Example:
        /// an area at X 1920, 1920 wide, with a grip 188 wide gives 1732 pixels of travel; offset
        /// 32768 gives 56786944 / 65536 = 866, so X is 2786.
        /// </summary>
        int GetTagPosFromOffset(int offset)
        {
            if (offset < 0)
                offset = 0;

            if (offset > TAG_OFFSET_SCALE_POINTS)
                offset = TAG_OFFSET_SCALE_POINTS;

            var screen = this.ToolBarScreen != null ? this.ToolBarScreen.Bounds : this.parentDisplay.RectangleToScreen(this.parentDisplay.ClientRectangle);

            var availableWidth = screen.Width - this.gripBar.Width;
            // The multiplication happens before the division so integer division does not round
            // the fraction to zero. At most this is 65536 times the width, which stays within int
            // range for any real screen width. Rounded to the nearest pixel, so that a position
            // saved by GetTagOffset comes back to the same pixel.
            var localOffset = (offset * availableWidth + TAG_OFFSET_SCALE_POINTS / 2) / TAG_OFFSET_SCALE_POINTS;

            return screen.X + localOffset;
        }

        /// <summary>
        /// Inverse of GetTagPosFromOffset, truncating. Example: a grip 866 pixels into an area with
        /// 1732 pixels of travel gives 866 * 65536 / 1732 = 32768. A grip left of the area gives a
        /// negative offset, which is clamped when read back. An area exactly as wide as the grip
        /// makes the divisor zero, and the division throws.
        /// </summary>
        int GetTagOffset()
        {
            var screen = this.ToolBarScreen != null ? this.ToolBarScreen.Bounds : this.parentDisplay.RectangleToScreen(this.parentDisplay.ClientRectangle);

            var localOffset = this.gripBar.Location.X - screen.X;
            var availableWidth = screen.Width - this.gripBar.Width;
            var offset = localOffset * TAG_OFFSET_SCALE_POINTS / availableWidth;

            return offset;
        }

        #endregion

        #region Events

        /// <summary>
        /// Each event is raised with the clicked button as sender and EventArgs.Empty, except
        /// ConnectionDetailsButtonClick, which carries ShowDetailsEventArgs.
        /// </summary>
        public event EventHandler HomeButtonClick;
        public event EventHandler CtrlAltDelClick;
        public event EventHandler PreferencesButtonClick;
        public event EventHandler UsbButtonClick;
        public event EventHandler RestoreButtonClick;
        public event EventHandler MaximiseButtonClick;
        public event EventHandler DisconnectButtonClick;
        public event EventHandler ShortcutButtonClick;
        public event EventHandler LocalVirtualKeyboardButtonClick;
        public event EventHandler<MainWindow.ShowDetailsEventArgs> ConnectionDetailsButtonClick;

        /// <summary>
        /// Each On...Clicked method raises its event only when it has subscribers; none of them
        /// collapse the bar themselves.
        /// </summary>
        void OnHomeButtonClicked()
        {
            TraceInformation("CommonToolbar: OnHomeButtonClicked: Entry.");

            if (this.HomeButtonClick != null)
            {
                TraceInformation("CommonToolbar: OnHomeButtonClicked: Drive delegate.");
                this.HomeButtonClick(this.Home_Button, EventArgs.Empty);
            }
        }

        void OnCtrlAltDelClicked()
        {
            TraceInformation("CommonToolbar: OnCtrlAltDelClicked: Entry.");

            if (this.CtrlAltDelClick != null)
            {
                TraceInformation("CommonToolbar: OnCtrlAltDelClicked: Drive delegate.");
                this.CtrlAltDelClick(this.CtrlAltDel_Button, EventArgs.Empty);
            }
        }

        void OnPrefsButtonClicked()
        {
            TraceInformation("CommonToolbar: OnPrefsButtonClicked: Entry.");

            if (this.PreferencesButtonClick != null)
            {
                TraceInformation("CommonToolbar: OnPrefsButtonClicked: Drive delegate.");
                this.PreferencesButtonClick(this.Preferences_Button, EventArgs.Empty);
            }
        }

        void OnUsbButtonClicked()
        {
            TraceInformation("CommonToolbar: OnUsbButtonClicked: Entry.");

            if (this.UsbButtonClick != null)
            {
                TraceInformation("CommonToolbar: OnUsbButtonClicked: Drive delegate.");
                this.UsbButtonClick(this.Usb_Button, EventArgs.Empty);
            }
        }

        void OnRestoreButtonClicked()
        {
            TraceInformation("CommonToolbar: OnRestoreButtonClicked: Entry.");

            if (this.RestoreButtonClick != null)
            {
                TraceInformation("CommonToolbar: OnRestoreButtonClicked: Drive delegate.");
                this.RestoreButtonClick(this.Restore_Button, EventArgs.Empty);
            }
        }

        void OnMaximiseButtonClicked()
        {
            TraceInformation("CommonToolbar: OnMaximiseButtonClicked: Entry.");

            if (this.MaximiseButtonClick != null)
            {
                TraceInformation("CommonToolbar: OnMaximiseButtonClicked: Drive delegate.");
                this.MaximiseButtonClick(this.Maximise_Button, EventArgs.Empty);
            }
        }

        void OnDisconnectButtonClicked()
        {
            TraceInformation("CommonToolbar: OnDisconnectButtonClicked: Entry.");

            if (this.DisconnectButtonClick != null)
            {
                TraceInformation("CommonToolbar: OnDisconnectButtonClicked: Drive delegate.");
                this.DisconnectButtonClick(this.Disconnect_Button, EventArgs.Empty);
            }
        }

        void OnLocalVirtualKeyboardButtonClicked()
        {
            TraceInformation("CommonToolbar: OnLocalVirtualKeyboardButtonClicked: Entry.");

            if (this.LocalVirtualKeyboardButtonClick != null)
            {
                TraceInformation("CommonToolbar: OnLocalVirtualKeyboardButtonClicked: Switch App.");
                this.LocalVirtualKeyboardButtonClick(this.LocalVirtualKeyboard_Button, EventArgs.Empty);
            }
        }

        void OnWindowsShortcutButtonClicked()
        {
            TraceInformation("CommonToolbar: OnWindowsShortcutButtonClicked: Entry.");

            if (this.ShortcutButtonClick != null)
            {
                TraceInformation("CommonToolbar: OnWindowsShortcutButtonClicked: Shortcut menus.");
                this.ShortcutButtonClick(this.Shortcut_Button, EventArgs.Empty);
            }
        }

        void OnConnectionDetailsButtonClicked()
        {
            TraceInformation("CommonToolbar: OnConnectionDetailsButtonClicked: Entry.");

            if (this.ConnectionDetailsButtonClick != null)
            {
                TraceInformation("CommonToolbar: OnConnectionDetailsButtonClicked: Drive delegate.");
                this.ConnectionDetailsButtonClick(this.ConnectionDetails_Button, new MainWindow.ShowDetailsEventArgs(false));
            }
        }

        #endregion

        /// <summary>
        /// Has an effect only when the Usb option is on. A real change repositions the bar, since
        /// its width changes.
        /// </summary>
        public bool UsbButtonVisible
        {
            get
            {
                return Usb_Button.Visible;
            }

            set
            {
                if (this.globalSettings.Toolbar.IsOptionEnabled("Usb"))
                {
                    if (Usb_Button.Visible != value)
                    {
                        Usb_Button.Visible = value;
                        this.RepositionBar();
                        this.Invalidate(true);
                    }
                }
            }
        }

        bool suppressUSBClick;
        /// <summary>
        /// Drops USB clicks for about 100 ms. Each call starts its own one-shot timer that disposes
        /// itself, so with overlapping calls the flag clears when the first timer fires.
        /// </summary>
        internal void IgnoreFastUSBClick()
        {
            this.suppressUSBClick = true;

            var timer = new System.Windows.Forms.Timer();
            timer.Tick += delegate(object b, EventArgs e)
            {
                timer.Stop();
                this.suppressUSBClick = false;
                timer.Dispose();
            };
            timer.Interval = 100;
            timer.Start();
        }

        /// <summary>
        /// Unlike the ButtonClick path, this handler also hands focus back to the main window.
        /// </summary>
        private void ctrlAltDelButton_Click(object sender, EventArgs e)
        {
            TraceInformation("CommonToolbar: ctrlAltDelButton_Click: Entry.");

            OnCtrlAltDelClicked();

            parentDisplay.Focus();
        }

        private void prefsButton_Click(object sender, EventArgs e)
        {
            TraceInformation("CommonToolbar: prefsButton_Click: Entry.");

            OnPrefsButtonClicked();
        }

        private void usbButton_Click(object sender, EventArgs e)
        {
            TraceInformation("CommonToolbar: usbButton_Click: Entry.");

            OnUsbButtonClicked();
        }

        /// <summary>
        /// Hovering cancels the pending auto-hide and slides the bar down if it is up. A hover
        /// while a slide runs, such as the pointer left over the bar by its Window button, leaves
        /// the tag as it is, since the slide could not follow it.
        /// </summary>
        private void giantToolbar_MouseEnter(object sender, EventArgs e)
        {
            // Cancels a pending auto-hide so the bar stays open while the pointer is on it.
            this.toolbarHideTimer.Stop();

            if (GripBarDown == false && !this.animating)
            {
                GripBarDown = true;
                AnimateGiantBar(true);
                Focus();
            }
        }

        void giantToolbar_MouseLeave(object sender, EventArgs e)
        {
            // Stopping first resets the interval, so the 7000 ms count starts at this leave.
            this.toolbarHideTimer.Stop();
            this.toolbarHideTimer.Start();
        }

        /// <summary>
        /// Attached to the form's own MouseEnter in InitializeComponent, which gives the form's
        /// background the same hover behaviour as the buttons.
        /// </summary>
        void MouseEnterHandler(object sender, EventArgs e)
        {
            this.giantToolbar_MouseEnter(sender, e);
        }

        void MouseLeaveHandler(object sender, EventArgs e)
        {
            this.giantToolbar_MouseLeave(sender, e);
        }

        /// <summary>
        /// Returns the live list, not a copy; callers change the session buttons through it.
        /// </summary>
        public IList<ToolbarButton> SessionButtons
        {
            get
            {
                return sessionButtons;
            }
        }

        /// <summary>
        /// Mirrors list changes into activeSessions. Added buttons get the hover handlers and join
        /// the panel; removed ones lose both. Other actions are ignored, and removed buttons are
        /// not disposed here. The bar is repositioned only while visible, since its width may have
        /// changed.
        /// </summary>
        private void SessionButtons_ListChanged(object sender, ListChangedEventArgs<ToolbarButton> e)
        {
            foreach (var item in e.ChangedItems)
            {
                switch (e.Action)
                {
                    case ListChangedEventAction.Added:
                        item.MouseEnter += this.giantToolbar_MouseEnter;
                        item.MouseLeave += this.giantToolbar_MouseLeave;
                        this.activeSessions.Controls.Add(item);
                        break;
                    case ListChangedEventAction.Removed:
                        item.MouseEnter -= this.giantToolbar_MouseEnter;
                        item.MouseLeave -= this.giantToolbar_MouseLeave;
                        this.activeSessions.Controls.Remove(item);
                        break;
                }
            }

            if (this.Visible)
            {
                RepositionBar();
            }

            this.Invalidate(true);
        }

        /// <summary>
        /// Loads the wallpaper named in the registry and returns a thumbnail of it, or null if
        /// there is no path or loading fails. The thumbnail is a separate image, so the loaded
        /// bitmap can be disposed right away.
        /// </summary>
        Image GetToolBarDesktopImage()
        {
            var wallpaperPath = GetLocalWallPaperName();

            Image thumbnailImage = null;
            if (wallpaperPath.Length > 0)
            {
                Image.GetThumbnailImageAbort myCallback = ThumbNailCallback;
                try
                {
                    using (var bmpImage = new Bitmap(wallpaperPath))
                    {
                        // GetThumbnailImage returns exactly 33 by 23 pixels whatever the
                        // wallpaper's aspect ratio.
                        thumbnailImage = bmpImage.GetThumbnailImage(33, 23, myCallback, IntPtr.Zero);
                    }
                }
                catch (Exception)
                {
                    thumbnailImage = null;
                }
            }
            return thumbnailImage;
        }

        /// <summary>
        /// Reads the WallPaper value under the current user's desktop settings key. Returns an
        /// empty string if the key or value is missing or reading throws.
        /// </summary>
        static string GetLocalWallPaperName()
        {
            var localWallPaper = "";
            try
            {
                using var key = Registry.CurrentUser.OpenSubKey(@"Control Panel\\Desktop");
                if (key != null)
                {
                    var getValue = key.GetValue("WallPaper");
                    if (getValue != null)
                        localWallPaper = getValue.ToString();
                }
            }
            catch (Exception)
            {
                localWallPaper = "";
            }
            return localWallPaper;
        }

        /// <summary>
        /// Callback that GetThumbnailImage requires; returning false never asks it to stop.
        /// </summary>
        static bool ThumbNailCallback()
        {
            return false;
        }

        /// <summary>
        /// Does nothing before the Home button exists.
        /// </summary>
        internal void UpdateDesktopWallpaper()
        {
            if (Home_Button != null)
            {
                Home_Button.SetDesktopImage(GetToolBarDesktopImage(), false);
            }
        }

        /// <summary>
        /// Has an EventHandler signature so it can be attached to other objects' events; it
        /// collapses the bar.
        /// </summary>
        internal void CloseChildWindow(object sender, EventArgs eventArgs)
        {
            TraceInformation("CommonToolbar: CloseChildWindow: Entry.");

            CollapseToolbar();
        }

        internal void ConnectedStateChanged(bool connected)
        {
            TraceInformation("CommonToolbar: ConnectedStateChanged: Entry.");
        }

        /// <summary>
        /// Cancels the auto-hide and, when the bar is down, slides it up through the grip-click
        /// path. If the grip was just dragged, that path returns early and the bar stays down.
        /// </summary>
        void CollapseToolbar()
        {
            this.toolbarHideTimer.Stop();

            if (this.GripBarDown)
            {
                this.giantToolbar_MouseClick(this, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Shrinks the label font in 0.5 pt steps until the text measures narrower than the
        /// button's client width or the size reaches 8 pt. If no step fits, or creating a font
        /// fails, it falls back to the original size minus 0.5 pt, or to the original font if even
        /// that fails. Example: text too wide at 11, 10.5 and 10 pt but fitting at 9.5 pt gets 9.5
        /// pt.
        /// </summary>
        internal static void SelectSuitableFont(ToolbarButton control)
        {
            var text = control.buttonLabel.Text;
            using var g = control.CreateGraphics();
            var font = control.buttonLabel.Font;
            var fontNext = font;
            var size = g.MeasureString(text, fontNext);
            var maxWidth = control.ClientRectangle.Width;
            var wasSuccessfulReset = true;

            while (size.Width >= maxWidth && fontNext.SizeInPoints > 8)
            {
                try
                {
                    fontNext = new Font(fontNext.Name, fontNext.SizeInPoints - 0.5f, fontNext.Style);
                    size = g.MeasureString(text, fontNext);
                }
                catch (ArgumentException)
                {
                    wasSuccessfulReset = false;
                    break;
                }
            }

            // Reached when even 8 pt is too wide; the label then gets a single half-point
            // reduction rather than the smallest size.
            if (!wasSuccessfulReset || (fontNext.SizeInPoints <= 8 && (size.Width >= maxWidth)))
            {
                try
                {
                    fontNext = new Font(font.Name, font.SizeInPoints - 0.5f, font.Style);
                }
                catch (ArgumentException)
                {
                    fontNext = font;
                }
                control.buttonLabel.Font = fontNext;
            }
            else
            {
                control.buttonLabel.Font = fontNext;
            }
            control.buttonLabel.Text = text;
        }


        /// <summary>
        /// Session buttons have no label or tooltip; the current session gets the highlighted image
        /// pair.
        /// </summary>
        internal static ToolbarButton CreateSessionButton(bool thisSession)
        {
            var buttonImage = thisSession ? Resources._000_HomeDesktopHighlight_h32bit_55x45 : Resources._000_HomeDesktop_h32bit_55x45;
            var hoverButtonImage = thisSession ? Resources._000_HomeDesktopHighlightHover_h32bit_55x45 : Resources._000_HomeDesktopHover_h32bit_55x45;

            var button = new ToolbarButton(ButtonTypes.NormalButton, "", "",
                                 buttonImage, hoverButtonImage);
            button.ShowGreyDesktopImage();
            return button;

        }

        #region WInForms Callbacks

        /// <summary>
        /// Registers for session change notifications on Windows NT 5.1 and later. Failures are
        /// ignored, and only a successful registration records the handle that InternalDispose
        /// releases.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            TraceInformation("CommonToolbar: OnHandleCreated: Entry.");

            WTSRegisteredHandle = IntPtr.Zero;
            base.OnHandleCreated(e);

            if (Environment.OSVersion.Platform == PlatformID.Win32NT &&
                                ((Environment.OSVersion.Version.Major > 5) ||
                                (Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor >= 1)))
            {
                try
                {
                    TraceInformation("CommonToolbar: OnHandleCreated: haveXp.");
                    if (NativeMethods.WTSRegisterSessionNotification(Handle, NOTIFY_FOR_THIS_SESSION))
                        WTSRegisteredHandle = Handle;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Unregisters session notifications. The finally clears the handle even if unregistering
        /// throws, so it is never tried twice.
        /// </summary>
        private void InternalDispose()
        {
            TraceInformation("CommonToolbar: InternalDispose: Entry.");

            if (WTSRegisteredHandle != IntPtr.Zero)
            {
                try
                {
                    TraceInformation("CommonToolbar: InternalDispose: UnregisterSessionNotification.");
                    NativeMethods.WTSUnRegisterSessionNotification(WTSRegisteredHandle);
                }
                finally
                {
                    WTSRegisteredHandle = IntPtr.Zero;
                }
            }
        }
 

        /// <summary>
        /// Dispatches DPI, size/move, session change and window position messages
        /// to their handlers; all other messages go to the base implementation.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // Exceptions from the handlers and from default processing are traced and swallowed.
            try
            {
                switch (m.Msg)
                {
                    case NativeMethods.WM_DPICHANGED:
                        // Not passed to base.WndProc, so PerformCustomScale's own scaling takes
                        // the place of the default handling.
                        HandleWmDpiChanged(ref m);
                        break;
                    case NativeMethods.WM_ENTERSIZEMOVE:
                        this.HandleWmEnterSizeMove(ref m);
                        break;
                    case NativeMethods.WM_EXITSIZEMOVE:
                        this.HandleWmExitSizeMove(ref m);
                        break;
                    case NativeMethods.WM_WTSSESSION_CHANGE:
                        this.HandleWmWtsSessionChange(ref m);
                        break;
                    case 0x0047: // WM_WINDOWPOSCHANGED
                        this.HandleWmWindowPosChanged(ref m);
                        break;
                    default:
                        base.WndProc(ref m);
                        break;
                }
            }
            catch (Exception ex)
            {
                TraceError("Exception: {0}", ex);
            }
        }

        /// <summary>
        /// Reads the new DPI from the low word of wParam and stores the derived scale. It rescales
        /// now unless a move or resize is under way. Example: 144 DPI gives a scale of 1.5.
        /// </summary>
        private void HandleWmDpiChanged(ref Message m)
        {
            using (TraceEntryExit())
            {
                TraceInformation("Received: {0}", m);
                var dpi = m.WParam.ToInt32() & 0x0000FFFF;
                TraceInformation("New DPI: {0}", dpi);

                // lParam points to the window rectangle Windows suggests for the new DPI; only its
                // size is used later.
                var suggestedWindowRect = (RECT)Marshal.PtrToStructure(m.LParam, typeof(RECT));

                TraceInformation("Suggested position and size rectangle: {0}", suggestedWindowRect);

                this._CustomScale = dpi / (float)DpiConstants.DEFAULT_DPI_96;
                TraceInformation("CustomScale: {0}", this._CustomScale);

                // Saved even when scaling is deferred, so the rescale at WM_EXITSIZEMOVE uses the
                // latest suggestion.
                this._CustomScaleNewWindowSize = new Rectangle(
                    suggestedWindowRect.Left,
                    suggestedWindowRect.Top,
                    suggestedWindowRect.Width,
                    suggestedWindowRect.Height);

                if (this._SizeOrMoveInProgress)
                {
                    TraceInformation("Ignoring WM_DPICHANGED message because size/move is in progress.");
                    return;
                }

                this.PerformCustomScale();
                m.Result = IntPtr.Zero;
            }
        }

        private void HandleWmEnterSizeMove(ref Message m)
        {
            TraceInformation("Entering moving or sizing modal loop.");
            TraceInformation("  Location: {0}", this.Location);
            TraceInformation("  Size: {0}", this.Size);

            this._SizeOrMoveInProgress = true;
            // Records the scale at the start so the end of the loop can tell whether the DPI
            // changed.
            this._CustomScaleBeforeSizeMove = NativeMethods.GetDpiForWindow(this.Handle) / (float)DpiConstants.DEFAULT_DPI_96;
        }

        private void HandleWmExitSizeMove(ref Message m)
        {
            TraceInformation("Exiting moving or sizing modal loop.");
            TraceInformation("  Location: {0}", this.Location);
            TraceInformation("  Size: {0}", this.Size);

            // Applies a DPI change deferred during the loop, for example 1.0 at entry and 1.5
            // after a drag to another monitor. If the DPI went back to its start value, nothing is
            // rescaled.
            if (this._CustomScale != this._CustomScaleBeforeSizeMove)
            {
                this.PerformCustomScale();
            }

            this._SizeOrMoveInProgress = false;
        }

        /// <summary>
        /// Remote connect makes button backgrounds transparent and remote disconnect makes them
        /// solid; other session events change nothing. The message is passed on to base either way.
        /// </summary>
        private void HandleWmWtsSessionChange(ref Message m)
        {
            TraceVerbose("Received: {0}", m);

            bool? setToTransparent = null;

            switch (m.WParam.ToInt32())
            {
                case (int)SessionState.WTS_REMOTE_CONNECT:
                    TraceVerbose("    Reason for state change = WTS_REMOTE_CONNECT");
                    setToTransparent = true;
                    break;

                case (int)SessionState.WTS_REMOTE_DISCONNECT:
                    TraceVerbose("    Reason for state change = WTS_REMOTE_DISCONNECT");
                    setToTransparent = false;
                    break;
            }

            if (setToTransparent.HasValue)
            {
                TraceInformation("Setting controls to solid color.");

                foreach (Control c in this.buttonFlowPanel.Controls)
                {
                    (c as ToolbarButton)
                        ?.ChangeBackgroundTransparency(setToTransparent.Value);
                }

                foreach (Control c in this.activeSessions.Controls)
                {
                    (c as ToolbarButton)
                        ?.ChangeBackgroundTransparency(setToTransparent.Value);
                }
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Only traces the WINDOWPOS fields; positioning is left to the default handling.
        /// </summary>
        private void HandleWmWindowPosChanged(ref Message m)
        {
            TraceVerbose("Received: {0}", m);
            // Mono sends this message without a WINDOWPOS.
            if (m.LParam != IntPtr.Zero)
            {
                var pos = (WINDOWPOS)(Marshal.PtrToStructure(m.LParam, typeof(WINDOWPOS)));
                TraceVerbose("    x = {0}, y = {1}, cx = {2}, cy = {3}, flags = {4:x}", pos.x, pos.y, pos.cx, pos.cy, pos.flags);
            }
            
            base.WndProc(ref m);
        }

        /// <summary>
        /// Returns the screen X of the button's horizontal centre; ConnectionDetails_Button must
        /// exist.
        /// </summary>
        public int GetConnectionStrengthButtonCenterX()
        {
            var loc = this.PointToScreen(this.ConnectionDetails_Button.Location);
            return loc.X + (ConnectionDetails_Button.Size.Width/2);
        }

        /// <summary>
        /// Posts the change to the UI thread, so any thread can call this. The form's handle must
        /// exist, and ConnectionDetails_Button must exist when the posted call runs.
        /// </summary>
        public void ShowConnectionDetailsButton()
        {
            this.BeginInvoke(() =>
            {
                ConnectionDetails_Button.Visible = true;
            });
        }

        /// <summary>
        /// Session unregistration and component disposal run only for explicit disposal;
        /// base.Dispose runs even if they throw.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    this.InternalDispose();
                    if (components != null)
                    {
                        components.Dispose();
                        components = null;
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #endregion

        #region Designer Code

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Auto-hide timer, enabled from construction with a 7000 ms interval.
        /// </summary>
        private System.Windows.Forms.Timer toolbarHideTimer;
        /// <summary>
        /// Drives the slide animation, with a Duration of 0.2.
        /// </summary>
        private Obrotro.DesktopViewer.VaryTimer toolBarVaryTimer;
        private Obrotro.DesktopViewer.VaryTimer sessionScrollVaryTimer;
        private System.Windows.Forms.FlowLayoutPanel buttonFlowPanel;

        /// <summary>
        /// BackColor equals TransparencyKey, so every pixel of the plain background is see-through
        /// and only the drawn buttons show. The form's own Activated, Deactivate and hover events
        /// are wired here; the grip form's are wired in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommonToolbar));
            this.toolbarHideTimer = new System.Windows.Forms.Timer(this.components);
            this.buttonFlowPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.ShortcutsMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolBarVaryTimer = new Obrotro.DesktopViewer.VaryTimer(this.components);
            this.sessionScrollVaryTimer = new Obrotro.DesktopViewer.VaryTimer(this.components);
            this.SuspendLayout();
            // 
            // toolbarHideTimer
            // 
            this.toolbarHideTimer.Enabled = true;
            this.toolbarHideTimer.Interval = 7000;
            this.toolbarHideTimer.Tick += new System.EventHandler(this.HideTick);
            // 
            // buttonFlowPanel
            // 
            resources.ApplyResources(this.buttonFlowPanel, "buttonFlowPanel");
            this.buttonFlowPanel.BackColor = System.Drawing.Color.Transparent;
            this.buttonFlowPanel.Name = "buttonFlowPanel";
            // 
            // ShortcutsMenu
            // 
            this.ShortcutsMenu.Name = "ShortcutsMenu";
            resources.ApplyResources(this.ShortcutsMenu, "ShortcutsMenu");
            // 
            // toolBarVaryTimer
            // 
            this.toolBarVaryTimer.Duration = 0.2D;
            this.toolBarVaryTimer.Tick += new System.EventHandler<Obrotro.DesktopViewer.VaryTimerTickEventArgs>(this.GiantToolbarVaryTimer_Tick);
            this.toolBarVaryTimer.Finished += new System.EventHandler(this.GiantToolbarTimer_Finished);
            // 
            // sessionScrollVaryTimer
            // 
            this.sessionScrollVaryTimer.Duration = 0.25D;
            // 
            // CommonToolbar
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.FromArgb(0, 0, 42);
            this.ControlBox = false;
            this.Controls.Add(this.buttonFlowPanel);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CommonToolbar";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.TransparencyKey = System.Drawing.Color.FromArgb(0, 0, 42);
            this.Activated += new System.EventHandler(this.GiantToolBar_Activated);
            this.Deactivate += new System.EventHandler(this.GiantToolBar_Deactivate);
            this.MouseEnter += new System.EventHandler(this.MouseEnterHandler);
            this.MouseLeave += new System.EventHandler(this.MouseLeaveHandler);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
