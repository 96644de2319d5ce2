using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using BrandingHelper;
using BrandingHelperUI;
using Obrotro.CCM.ClientLibrary;
using Obrotro.DesktopViewer.Native;
using Obrotro.Diagnostics.Tracing;
using Obrotro.RedirectionManager;
using Obrotro.Settings.Library;
using Runtime = System.Runtime;
using Win32 = Windows.Win32;

namespace Obrotro.DesktopViewer.PrefUI;

public partial class PreferencesDialog : Form
{
	private Controller? _Controller;
	private UsbManager? _Manager_Usb;
	private WCManager? _Manager_Webcam;
	private InputManager? _Manager_Input;

	private readonly Dictionary<string, PreferencesPage> pages = [];
	private readonly List<TabButton> buttons = [];

	private PreferencesPage? activePage;
	private TabButton? activeButton;

	private bool _disposed;

	private System.Drawing.Rectangle _ParentRect;
	private bool _SizeOrMoveInProgress = false;
	private bool _CustomScalePending = false;
	private bool _CustomScaleInProgress = false;

	private float _InitialCustomScale = 1f;
	private float _CustomScale = 1f;

	private readonly uint _CcmSessionId;
	private string? _SessionName;

	private PerDesktopSettings? _PerDesktopSettings;
	private DesktopSettings? _DesktopSettings;
	private GlobalSettings _GlobalSettings;

	public PreferencesDialog(uint ccmSessionId, string sessionName, Controller? controller)
	{
		_GlobalSettings = new GlobalSettings();

		using TraceModule<MyTraceModuleInstaller>.TC tc = TraceModule<MyTraceModuleInstaller>.TraceEntryExit();

		_CcmSessionId = ccmSessionId;
		_SessionName = sessionName;
		_Controller = controller;

		TraceModule<MyTraceModuleInstaller>.TraceInformation("    SessionId: {0}", _CcmSessionId);

		Initialize();
	}

	/// <summary>
	/// From the finalizer only references are cleared. Pages and buttons are disposed only through
	/// Dispose(true).
	/// </summary>
	~PreferencesDialog()
	{
		using TraceModule<MyTraceModuleInstaller>.TC tc = TraceModule<MyTraceModuleInstaller>.TraceEntryExit();

		Dispose(false);
	}

	private void DisposeManagedResources()
	{
		using TraceModule<MyTraceModuleInstaller>.TC tc = TraceModule<MyTraceModuleInstaller>.TraceEntryExit();

		activePage = null;
		foreach (PreferencesPage page in pages.Values)
		{
			page.Dispose();
		}
		pages.Clear();

		activeButton = null;
		foreach (TabButton button in this.buttons)
		{
			button.Dispose();
		}
		this.buttons.Clear();
	}

	private void DisposeUnmanagedResources()
	{
		using TraceModule<MyTraceModuleInstaller>.TC tc = TraceModule<MyTraceModuleInstaller>.TraceEntryExit();

		_Controller = null;
		_Manager_Usb = null;
		_Manager_Webcam = null;
		_Manager_Input = null;
	}

	private void Initialize()
	{
		using TraceModule<MyTraceModuleInstaller>.TC tc = TraceModule<MyTraceModuleInstaller>.TraceEntryExit();

		TraceModule<MyTraceModuleInstaller>.TraceInformation("    SessionId: {0}", _CcmSessionId);

		InitializeComponent();

		BrandingHelperUI.BrandingHelperUI.ApplyBranding(this, false);

		if (_Controller != null)
		{
			TraceModule<MyTraceModuleInstaller>.TraceInformation("Getting RedirectionManagers objects");
			_Manager_Usb = (UsbManager) _Controller.GetManager(_CcmSessionId, ManagerCategory.USB);
			_Manager_Webcam = (WCManager) _Controller.GetManager(_CcmSessionId, ManagerCategory.WEBCAM);
			_Manager_Input = (InputManager) _Controller.GetManager(_CcmSessionId, ManagerCategory.INPUT);
		}

		// Both scales are DPI / 96, so 144 DPI gives 1.5. The initial scale comes from the
		// autoscale dimensions the form was laid out with, and the current one from the window's
		// monitor. Reading Handle here creates the window handle.
		_InitialCustomScale = this.CurrentAutoScaleDimensions.Width / DpiConstants.DEFAULT_DPI_96;
		_CustomScale = NativeMethods.GetDpiForWindow(this.Handle) / (float)DpiConstants.DEFAULT_DPI_96;

		TraceModule<MyTraceModuleInstaller>.TraceInformation("DPI: [InitialScale: {0}, CurrentScale: {1}]", _InitialCustomScale, _CustomScale);

		nint dpiContextHandle = NativeMethods.GetWindowDpiAwarenessContext(this.Handle);
		TraceModule<MyTraceModuleInstaller>.TraceInformation("DPI Awareness Context Handle: {0}", dpiContextHandle);

		DPI_AWARENESS awareness = NativeMethods.GetAwarenessFromDpiAwarenessContext(dpiContextHandle);
		TraceModule<MyTraceModuleInstaller>.TraceInformation("DPI Awareness: {0}", awareness);
	}

	public void CtxShowDialog(nint parentWnd, int left, int top, int right, int bottom)
	{
		using TraceModule<MyTraceModuleInstaller>.TC tc = TraceModule<MyTraceModuleInstaller>.TraceEntryExit();

		TraceModule<MyTraceModuleInstaller>.TraceInformation("Parent rectangle: [{0}, {1}, {2}, {3}])", left, top, right, bottom);

		// The caption of this dialog contains the localization placeholder {0}. In order
		// to ensure that it is replaced before the dialog is shown, we need to do it here.
		Text = string.Format(Text, BrandingHelper.BrandingHelper.BrandName);

		NativeMethods.SetForegroundWindow(Handle);

		// Ensure the parent rectangle dimensions are non-negative.
		_ParentRect = new Rectangle(
			left, 
			top, 
			Math.Abs(left - right),
			Math.Abs(bottom - top));

		// Center the dialog within the parent rectangle. 
		// This is done here in addition to the same code within Prefs_Load() because
		// at this point we know the parent window handle and hence we can correctly
		// center the dialog in this specific parent window.
		CenterInParent();

		// Owner window must keep Z-order control
		ShowDialog(new WindowHandle(parentWnd));
	}

	/// <summary>
	/// With that parent and a 400 x 300 dialog, x = 100 + 400 - 200 = 300 and y = 50 + 300 - 150 =
	/// 200.
	/// </summary>
	private void CenterInParent()
	{
		TraceModule<MyTraceModuleInstaller>.TraceInformation("Parent rectangle: {0}", _ParentRect);

		// Add half the parent height/width to the left/top of the parent rectangle...
		int x = _ParentRect.Left + (int) Math.Floor(_ParentRect.Width / 2.0);
		int y = _ParentRect.Top + (int) Math.Floor(_ParentRect.Height / 2.0);

		// And subtract away half the dialog height/width, and that is the final location:
		x -= (int) Math.Floor(Width / 2.0);
		y -= (int) Math.Floor(Height / 2.0);

		// Place the dialog
		Location = new Point(x, y);

		TraceModule<MyTraceModuleInstaller>.TraceInformation("Dialog location: {0}", Location);
		TraceModule<MyTraceModuleInstaller>.TraceInformation("Dialog size: {0}", Size);
	}

	private void Prefs_Load(object sender, EventArgs e)
	{
		using TraceModule<MyTraceModuleInstaller>.TC tc = TraceModule<MyTraceModuleInstaller>.TraceEntryExit();

		// Sanity checks
		pages.Clear();
		buttons.Clear();

		// Starting the thread and joining it at once makes this synchronous, so the UI thread
		// waits. Join also makes the field written on the thread visible to the null check below.
		Thread t = new(() => {
			// A failure here is traced and leaves the settings null for the check below, rather
			// than ending the process from this thread.
			try
			{
				string sessionName;

				// For some reason using 0 as the session ID doesn't work here - it must be explicit
				if (string.IsNullOrWhiteSpace(_SessionName))
				{
					CcmSdk.GetIcaProfileString(
						_CcmSessionId,
						CCMIcaProfileStringOption.ApplicationServersSection_ServerName,
						out sessionName
					);

					TraceModule<MyTraceModuleInstaller>.TraceInformation(
						"    CCMGetIcaProfileString result: [ApplicationServersSection_ServerName = {0}]",
						sessionName
					);
				}
				else
				{
					sessionName = _SessionName;
				}

				TraceModule<MyTraceModuleInstaller>.TraceInformation(
					"    Using SessionName = {0}",
					sessionName
				);

				_PerDesktopSettings = new PerDesktopSettings(sessionName);
			}
			catch (Exception ex)
			{
				TraceModule<MyTraceModuleInstaller>.TraceError("Exception: {0}", ex.Message);
			}
		});
		t.Start();
		t.Join();

		// Without per-desktop settings, Load returns before any tab is added, scaled or selected.
		if (_PerDesktopSettings == null)
		{
			TraceModule<MyTraceModuleInstaller>.TraceError("Error loading per-desktop settings.");
			return;
		}

		try
		{
			if (_Manager_Usb != null)
			{
				// Local status OK, but Remote status waiting for initialization, check again
				// Active start from active component + handshake
				for (int i = 0; i < 100 && !_Manager_Usb.IsActive(); i++)
				{
					Thread.Sleep(50);
				}

				TraceModule<MyTraceModuleInstaller>.TraceInformation("USB Manager = {0}", _Manager_Usb.IsActive() ? "active" : "inactive");

				if (_Manager_Usb.IsActive())
				{
					var usbDevices = _Manager_Usb.ListDevices();
					string count = usbDevices == null ? "null" : $"{usbDevices.Length}";
					TraceModule<MyTraceModuleInstaller>.TraceInformation("Number of devices = {0}", count);
					// The Devices tab appears only when the active manager lists at least one
					// device. A null or empty list leaves it hidden.
					if (usbDevices != null && usbDevices.Length > 0)
					{
						TraceModule<MyTraceModuleInstaller>.TraceInformation("Adding 'Devices' tab");

						DevicesPage devicesPage = new(_Manager_Usb);
						devicesPage.LoadSettings();
						devicesPage.Dock = DockStyle.Fill;
						devicesPage.SettingsChanged += new EventHandler(SettingsChanged);

						// Each key must equal the button's Name, because TabButton_Select looks
						// the page up by that Name and a mismatch throws KeyNotFoundException. The
						// order of buttons.Add decides which tab opens first.
						pages.Add("button_Devices", devicesPage);
						buttons.Add(button_Devices);
						button_Devices.Visible = true;
					}
				}
			}
		}
		catch (Exception ex)
		{
			TraceModule<MyTraceModuleInstaller>.TraceError("Exception: {0}", ex.Message);
		}

		// File access 
		// ---------------------------------------------------------------------------------
		// Prior to a fix in SPM we can no longer rely on the configured setting in SPM - 
		// the File Access tab will now always be visible.
		// ---------------------------------------------------------------------------------
		try
		{
			TraceModule<MyTraceModuleInstaller>.TraceInformation("Adding 'File Access' tab");

			FileAccessPage fileAccessPage = new(_CcmSessionId);
			fileAccessPage.LoadSettings();
			fileAccessPage.Dock = DockStyle.Fill;
			fileAccessPage.SettingsChanged += new EventHandler(SettingsChanged);

			pages.Add("button_FileAccess", fileAccessPage);
			buttons.Add(button_FileAccess);
			button_FileAccess.Visible = true;
		}
		catch (Exception ex)
		{
			TraceModule<MyTraceModuleInstaller>.TraceError("Exception: {0}", ex.Message);
		}

		// Connections
		try
		{
			TraceModule<MyTraceModuleInstaller>.TraceInformation("Adding 'Connections' button");

			MicWebcamPage micWebcamPage = new(
				_CcmSessionId, _SessionName, _Manager_Usb, _Manager_Input, _Manager_Webcam
			);
			micWebcamPage.LoadSettings();
			micWebcamPage.Dock = DockStyle.Fill;
			micWebcamPage.SettingsChanged += new EventHandler(SettingsChanged);

			pages.Add("button_Connections", micWebcamPage);
			buttons.Add(button_Connections);
			button_Connections.Visible = true;
		}
		catch (Exception ex)
		{
			TraceModule<MyTraceModuleInstaller>.TraceError("Exception: {0}", ex.Message);
		}

		// Display
		try
		{
			// IsDesktopViewer is read without a null check. With no controller, the exception
			// lands in the catch and the tab is not added; the same applies to Monitor Layout.
			if (!_GlobalSettings.DesktopLockMode && _Controller.IsDesktopViewer)
			{
				TraceModule<MyTraceModuleInstaller>.TraceInformation("Adding 'Display' tab");

				_DesktopSettings = new DesktopSettings(_CcmSessionId);

				DisplayPage displayPage = new(_DesktopSettings);
				displayPage.LoadSettings();
				displayPage.Dock = DockStyle.Fill;
				displayPage.SettingsChanged += new EventHandler(SettingsChanged);

				pages.Add("button_Display", displayPage);
				buttons.Add(button_Display);
				button_Display.Visible = true;
			}
		}
		catch (Exception ex)
		{
			TraceModule<MyTraceModuleInstaller>.TraceError("Exception: {0}", ex.Message);
		}

		// Artificial multimonitor settings
		try
		{
			if (_Controller.IsDesktopViewer)
			{
				TraceModule<MyTraceModuleInstaller>.TraceInformation("Adding 'Monitor Layout' tab");

				ArtificialMonitorLayoutPage monitorLayoutPage = new(_PerDesktopSettings);
				monitorLayoutPage.LoadSettings();
				monitorLayoutPage.Dock = DockStyle.Fill;
				monitorLayoutPage.SettingsChanged += new EventHandler(SettingsChanged);

				pages.Add("button_MonitorLayout", monitorLayoutPage);
				buttons.Add(button_MonitorLayout);
				button_MonitorLayout.Visible = true;
			}
		}
		catch (Exception ex)
		{
			TraceModule<MyTraceModuleInstaller>.TraceError("Exception: {0}", ex.Message);
		}

		// Apply any DPI scaling
		try
		{
			// Scaling runs before centring because CenterInParent uses the scaled Width and
			// Height.
			PerformCustomScale();
			CenterInParent();
		}
		catch (Exception ex)
		{
			TraceModule<MyTraceModuleInstaller>.TraceError("Exception: {0}", ex.Message);
		}

		// Open first tab
		if (buttons.Count > 0)
		{
			// PerformClick raises Click, so the first tab is opened through TabButton_Select.
			buttons[0].PerformClick();
		}
	}

	/// <summary>
	/// This is shared by OK and Apply; OK also closes the dialog through its DialogResult. Pages
	/// save before the per-desktop settings are committed, and Apply stays disabled until a page
	/// raises SettingsChanged again.
	/// </summary>
	private void OkApply_Clicked(object sender, EventArgs e)
	{
		using TraceModule<MyTraceModuleInstaller>.TC tc = TraceModule<MyTraceModuleInstaller>.TraceEntryExit();

		foreach (PreferencesPage page in pages.Values)
		{
			page.SaveSettings();
		}

		_PerDesktopSettings?.Commit();

		button_Apply.Enabled = false;
	}

	private void SettingsChanged(object sender, EventArgs e)
	{
		using TraceModule<MyTraceModuleInstaller>.TC tc = TraceModule<MyTraceModuleInstaller>.TraceEntryExit();
		button_Apply.Enabled = true;
	}

	/// <summary>
	/// Only the pages are reverted here; _PerDesktopSettings is not committed.
	/// </summary>
	private void Cancel_Clicked(object sender, EventArgs e)
	{
		using TraceModule<MyTraceModuleInstaller>.TC tc = TraceModule<MyTraceModuleInstaller>.TraceEntryExit();

		foreach (PreferencesPage page in pages.Values)
		{
			page.CancelSettings();
		}
	}

	public static bool IsAdmin()
	{
		System.Security.Principal.WindowsIdentity? identity = System.Security.Principal.WindowsIdentity.GetCurrent();
		if (identity == null)
		{
			throw new InvalidOperationException("Couldn't get the current user identity");
		}

		System.Security.Principal.WindowsPrincipal principal = new(identity);

		// If we're an administrator, we're definitely elevated
		if (principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator))
		{
			return true;
		}

		// Otherwise ensure that we're running on Vista or later
		if ((Environment.OSVersion.Platform != PlatformID.Win32NT) || (Environment.OSVersion.Version.Major < 6))
		{
			return false;
		}

		// Get the elevation level
		int returnLength = Runtime.InteropServices.Marshal.SizeOf<int>();
		nint ptrTokenInformation = Runtime.InteropServices.Marshal.AllocHGlobal(returnLength);

		try
		{
			bool bRet = NativeMethods.GetTokenInformation(identity.Token, TOKEN_INFORMATION_CLASS.TokenElevationType, ptrTokenInformation, returnLength, out returnLength);

			if (!bRet)
			{
				var exception = Runtime.InteropServices.Marshal.GetExceptionForHR(Runtime.InteropServices.Marshal.GetHRForLastWin32Error());
				throw new InvalidOperationException("Couldn't get token information", exception);
			}

			TOKEN_ELEVATION_TYPE elevationType = (TOKEN_ELEVATION_TYPE) Runtime.InteropServices.Marshal.ReadInt32(ptrTokenInformation);
			switch (elevationType)
			{
				case TOKEN_ELEVATION_TYPE.TokenElevationTypeDefault:
					return false;   // UAC is off
				case TOKEN_ELEVATION_TYPE.TokenElevationTypeFull:
					return true;    // UAC is on, and we're full administrators
				case TOKEN_ELEVATION_TYPE.TokenElevationTypeLimited:
					return true;    // UAC is on, and admin has 'previously' been allowed to run elevated
			}
			return false; // default
		}
		finally
		{
			if (ptrTokenInformation != IntPtr.Zero)
			{
				Runtime.InteropServices.Marshal.FreeHGlobal(ptrTokenInformation);
			}
		}
	}

	/// <summary>
	/// This is wired to both Click and Enter, so it may run twice for one selection; running again
	/// with the same sender gives the same end state. Only the selected tab keeps TabStop, so
	/// Tab-key focus lands on it.
	/// </summary>
	private void TabButton_Select(object sender, EventArgs e)
	{
		// Sanity checks
		activeButton?.SelectButton(false);
		if (activeButton != null)
		{
			activeButton.TabStop = false;
		}

		// Validations passed ... continue with following code
		activeButton = (TabButton) sender;
		activeButton.SelectButton(true);
		activeButton.TabStop = true;
		// Controls.Clear only unparents the old page. Pages stay owned by the pages dictionary and
		// are disposed in DisposeManagedResources.
		panel_TabPage.Controls.Clear();
		activePage = pages[activeButton.Name];
		panel_TabPage.Controls.Add(activePage);
	}

	[SuppressMessage("Style", "IDE0066:Convert switch statement to expression", Justification = "Future expansion")]
	protected override void WndProc(ref Message m)
	{
		// Any exception from a handler or from base.WndProc is logged and swallowed, and the
		// message returns with whatever m.Result held.
		try
		{
			// WM_ENTERSIZEMOVE, WM_EXITSIZEMOVE and WM_DPICHANGED never reach base.WndProc, so
			// Windows Forms' own handling of them is skipped and PerformCustomScale is the only
			// rescaling path. WM_WINDOWPOSCHANGING reaches base only after its WINDOWPOS has been
			// edited.
			switch ((uint) m.Msg)
			{
				case Win32.PInvoke.WM_ENTERSIZEMOVE: HandleWmEnterSizeMove(ref m); break;
				case Win32.PInvoke.WM_EXITSIZEMOVE: HandleWmExitSizeMove(ref m); break;				
				case Win32.PInvoke.WM_DPICHANGED: HandleWmDpiChanged(ref m); break;
				case Win32.PInvoke.WM_WINDOWPOSCHANGING: HandleWmWindowPosChanging(ref m); break;
				default: base.WndProc(ref m); break;
			}
		}
		catch (Exception ex)
		{
			TraceModule<MyTraceModuleInstaller>.TraceError(
				"Exception: [Msg: {0}, Error: {1}, Stack Trace:\n{2}\n]",
				m, ex.Message, ex.StackTrace
			);
		}
	}

	private void HandleWmEnterSizeMove(ref Message m)
	{
		TraceModule<MyTraceModuleInstaller>.TraceInformation("Entering moving or sizing modal loop.");
		TraceModule<MyTraceModuleInstaller>.TraceInformation("  Location: {0}", Location);
		TraceModule<MyTraceModuleInstaller>.TraceInformation("  Size: {0}", Size);
		TraceModule<MyTraceModuleInstaller>.TraceInformation("  ClientSize: {0}", ClientSize);
		TraceModule<MyTraceModuleInstaller>.TraceInformation("  Bounds: {0}", Bounds);

		// Mark that we've started handling a custom move or size change
		_SizeOrMoveInProgress = true;
	}

	private void HandleWmExitSizeMove(ref Message m)
	{
		TraceModule<MyTraceModuleInstaller>.TraceInformation("Exiting moving or sizing modal loop.");
		TraceModule<MyTraceModuleInstaller>.TraceInformation("  Location: {0}", Location);
		TraceModule<MyTraceModuleInstaller>.TraceInformation("  Size: {0}", Size);
		TraceModule<MyTraceModuleInstaller>.TraceInformation("  ClientSize: {0}", ClientSize);
		TraceModule<MyTraceModuleInstaller>.TraceInformation("  Bounds: {0}", Bounds);

		// Mark that we've finishing handling a custom move or size change
		_SizeOrMoveInProgress = false;

		// Apply a new custom scale that was reported in the meantime
		if (_CustomScalePending)
		{
			_CustomScalePending = false;
			TraceModule<MyTraceModuleInstaller>.TraceInformation("Performing pending custom scale.");
			PerformCustomScale();
		}
	}

	private void HandleWmDpiChanged(ref Message m)
	{
		TraceModule<MyTraceModuleInstaller>.TraceInformation("DPI change detected.");

		// Horizontal DPI of the new monitor
		int newDpi = m.WParam.ToInt32() & 0xFFFF;
		TraceModule<MyTraceModuleInstaller>.TraceInformation("New DPI: {0}", newDpi);

		// Resize the window using the suggested position and size
		RECT rect = (RECT)Runtime.InteropServices.Marshal.PtrToStructure(m.LParam, typeof(RECT))!;
		TraceModule<MyTraceModuleInstaller>.TraceInformation(
			"Suggested position and size rectangle: [{0},{1},{2},{3}]",
			rect.Left, rect.Top, rect.Right, rect.Bottom
		);

		// Set the dimensions for a custom scale
		_CustomScale = newDpi / (float)DpiConstants.DEFAULT_DPI_96;
		TraceModule<MyTraceModuleInstaller>.TraceInformation("DPI: [InitialScale: {0}, CurrentScale: {1}]", _InitialCustomScale, _CustomScale);

		// Don't re-size this window while the user is still re-sizing/moving it - 
		// if we do, this will cause it to go haywire (i.e. go overly small)
		if (_SizeOrMoveInProgress == true)
		{
			// Remember that a custom scale request is pending to apply later
			_CustomScalePending = true;

			// Since this window is being re-sized/moved by the user, ignore this DPI message
			TraceModule<MyTraceModuleInstaller>.TraceInformation("Stopped handling WM_DPICHANGED message.");
		}
		else
		{
			// Resize this window based on the suggested window rectangle
			NativeMethods.SetWindowPos(
				m.HWnd, IntPtr.Zero,
				rect.Left, rect.Top, rect.Width, rect.Height,
				SetWindowPosFlags.SWP_NOZORDER | SetWindowPosFlags.SWP_NOACTIVATE
			);

			// Re-adjust the layout of controls within this window based on the custom scale
			PerformCustomScale();
			m.Result = IntPtr.Zero;
		}
	}

	private unsafe void HandleWmWindowPosChanging(ref Message m)
	{
		Win32.UI.WindowsAndMessaging.WINDOWPOS* pWindowPos = (Win32.UI.WindowsAndMessaging.WINDOWPOS*) m.LParam;

		// Adjust WM_WINDOWPOSCHANGING message to prevent preferences dialog from getting
		// brought to the front whenever a user re-sizes and/or moves it around, thus
		// covering up the parent window (DV or SR).
		EnforceParentZOrder(pWindowPos);

		base.WndProc(ref m);
	}

	/// <summary>
	/// Keeps the dialog directly above the owner window in the Z-order by editing the pending
	/// WINDOWPOS before base.WndProc applies it.
	/// </summary>
	private unsafe void EnforceParentZOrder(Win32.UI.WindowsAndMessaging.WINDOWPOS* pWindowPos)
	{
		// Exit early if handles are invalid
		if (
			(Handle == IntPtr.Zero)
			|| (_Controller == null)
			|| (_Controller.Parent == IntPtr.Zero)
			|| ((nuint) (nint) pWindowPos == 0)
		)
		{
			return;
		}

		Win32.Foundation.HWND hwndPrefDlg = new(Handle);

		// Find the window directly above the parent window in the Z-order
		Win32.Foundation.HWND hwndParentRedirected = Win32.PInvoke.GetWindow(
			new Win32.Foundation.HWND(_Controller.Parent),
			Win32.UI.WindowsAndMessaging.GET_WINDOW_CMD.GW_HWNDPREV
		);

		// Iterate over all windows in the Z order above the parent window -
		// if we find our dialog's window handle, then we can just exit here because the
		// Z-order is already correct and no further work is needed
		for (
			Win32.Foundation.HWND hwnd = hwndParentRedirected;
			!hwnd.IsNull;
			hwnd = Win32.PInvoke.GetWindow(hwnd, Win32.UI.WindowsAndMessaging.GET_WINDOW_CMD.GW_HWNDPREV)
		)
		{
			if (hwnd == hwndPrefDlg)
			{
				return;
			}
		}

		// If we aren't attempting to place the dialog window at the very bottom of the
		// Z-order, and we aren't attempting to place the dialog above itself, then we
		// proceed with the re-position...
		if (!hwndParentRedirected.IsNull && (hwndParentRedirected != hwndPrefDlg))
		{
			// To ensure system behavior can change the Z-order, set the found window as insertAfter
			// target, and clear the SWP_NOZORDER flag
			(*pWindowPos).hwndInsertAfter = hwndParentRedirected;
			(*pWindowPos).flags &= ~Win32.UI.WindowsAndMessaging.SET_WINDOW_POS_FLAGS.SWP_NOZORDER;
		}
		else if (hwndParentRedirected.IsNull)
		{
			// If we couldn't find the parent window to place this preferences dialog
			// above in Z-order, then at least make the dialog become the focused window
			// so the user can interact with it without needing to alt+tab it into focus
			NativeMethods.SetForegroundWindow(hwndPrefDlg);
		}
	}

	private void PreferencesDialog_Shown(object sender, EventArgs e)
	{
		using TraceModule<MyTraceModuleInstaller>.TC tc = TraceModule<MyTraceModuleInstaller>.TraceEntryExit();

		// Center the dialog within the parent rectangle. 
		// This is done again here in case the parent window moved during load.
		CenterInParent();
	}

	public void PerformCustomScale()
	{
		// Compute a multiplier between the custom scale currently in effect and the
		// original scale computed when this dialog was first constructed.
		float scaleMult = _CustomScale / _InitialCustomScale;

		TraceModule<MyTraceModuleInstaller>.TraceInformation(
			"Performing custom scaling: [Scale: {0}, InitialScale: {1}]", 
			_CustomScale, _InitialCustomScale
		);

		// A call made while another is running is dropped, not queued.
		if (_CustomScaleInProgress == true)
		{
			TraceModule<MyTraceModuleInstaller>.TraceInformation("  Ignoring custom scale request.");
			return;
		}

		_CustomScaleInProgress = true;

		// Scale the size of the client area and the window containing it
		ClientSize = new Size(
			(int) Math.Floor(784f * _CustomScale),
			(int) Math.Floor(561f * _CustomScale)
		);

		// Because Size is set after ClientSize, the window ends at the scaled 800 x 600, and the
		// client area is whatever that leaves inside the borders.
		Size = new Size(
			(int) Math.Floor(800f * _CustomScale),
			(int) Math.Floor(600f * _CustomScale)
		);

		// Scale the horizontal flow panel containing the entire window
		panel_Container.Size = new Size(
			(int) Math.Floor(784f * _CustomScale),
			(int) Math.Floor(561f * _CustomScale)
		);

		// Scale horizontal flow panel containing the tabs
		flowLayoutPanel_TabButtons.Size = new Size(
			(int) Math.Floor(784f * _CustomScale),
			(int) Math.Floor(50f * _CustomScale)
		);

		// Scale the tabs
		button_Devices.Font = new Font("Segoe UI Semibold", 10f * scaleMult, FontStyle.Regular, GraphicsUnit.Point, 0);
		button_Devices.Padding = new Padding(
			(int) Math.Floor(7f * _CustomScale),
			(int) Math.Floor(11f * _CustomScale),
			(int) Math.Floor(7f * _CustomScale),
			(int) Math.Floor(11f * _CustomScale)
		);
		button_Devices.MinimumSize = new Size(
			(int) Math.Floor(116f * _CustomScale),
			(int) Math.Floor(50f * _CustomScale)
		);
		button_Devices.Size = new Size(
			(int) Math.Floor(116f * _CustomScale),
			(int) Math.Floor(50f * _CustomScale)
		);

		button_FileAccess.Font = new Font("Segoe UI Semibold", 10f * scaleMult, FontStyle.Regular, GraphicsUnit.Point, 0);
		button_FileAccess.Padding = new Padding(
			(int) Math.Floor(7f * _CustomScale),
			(int) Math.Floor(11f * _CustomScale),
			(int) Math.Floor(7f * _CustomScale),
			(int) Math.Floor(11f * _CustomScale)
		);
		button_FileAccess.MinimumSize = new Size(
			(int) Math.Floor(116f * _CustomScale),
			(int) Math.Floor(50f * _CustomScale)
		);
		button_FileAccess.Size = new Size(
			(int) Math.Floor(116f * _CustomScale),
			(int) Math.Floor(50f * _CustomScale)
		);

		button_Connections.Font = new Font("Segoe UI Semibold", 10f * scaleMult, FontStyle.Regular, GraphicsUnit.Point, 0);
		button_Connections.Padding = new Padding(
			(int) Math.Floor(7f * _CustomScale),
			(int) Math.Floor(11f * _CustomScale),
			(int) Math.Floor(7f * _CustomScale),
			(int) Math.Floor(11f * _CustomScale)
		);
		button_Connections.MinimumSize = new Size(
			(int) Math.Floor(116f * _CustomScale),
			(int) Math.Floor(50f * _CustomScale)
		);
		button_Connections.Size = new Size(
			(int) Math.Floor(116f * _CustomScale),
			(int) Math.Floor(50f * _CustomScale)
		);

		button_Display.Font = new Font("Segoe UI Semibold", 10f * scaleMult, FontStyle.Regular, GraphicsUnit.Point, 0);
		button_Display.Padding = new Padding(
			(int) Math.Floor(7f * _CustomScale),
			(int) Math.Floor(11f * _CustomScale),
			(int) Math.Floor(7f * _CustomScale),
			(int) Math.Floor(11f * _CustomScale)
		);
		button_Display.MinimumSize = new Size(
			(int) Math.Floor(116f * _CustomScale),
			(int) Math.Floor(50f * _CustomScale)
		);
		button_Display.Size = new Size(
			(int) Math.Floor(116f * _CustomScale),
			(int) Math.Floor(50f * _CustomScale)
		);

		button_MonitorLayout.Font = new Font("Segoe UI Semibold", 10f * scaleMult, FontStyle.Regular, GraphicsUnit.Point, 0);
		button_MonitorLayout.Padding = new Padding(
			(int) Math.Floor(7f * _CustomScale),
			(int) Math.Floor(11f * _CustomScale),
			(int) Math.Floor(7f * _CustomScale),
			(int) Math.Floor(11f * _CustomScale)
		);
		button_MonitorLayout.MinimumSize = new Size(
			(int) Math.Floor(116f * _CustomScale),
			(int) Math.Floor(50f * _CustomScale)
		);
		button_MonitorLayout.Size = new Size(
			(int) Math.Floor(116f * _CustomScale),
			(int) Math.Floor(50f * _CustomScale)
		);

		// Scale the panel tabs, containing the tab buttons
		panel_TabPage.Location = new Point(0, (int) Math.Floor(50f * _CustomScale));
		panel_TabPage.Size = new Size(
			(int) Math.Floor(784f * _CustomScale),
			(int) Math.Floor(460f * _CustomScale)
		);

		// Scale the footer flow panel containing the three footer buttons
		flowLayoutPanel_FooterButtons.Location = new Point(0, (int) Math.Floor(510f * _CustomScale));
		flowLayoutPanel_FooterButtons.Padding = new Padding(
			0,
			(int) Math.Floor(8f * _CustomScale),
			(int) Math.Floor(8f * _CustomScale),
			(int) Math.Floor(7f * _CustomScale)
		);
		flowLayoutPanel_FooterButtons.Size = new Size(
			(int) Math.Floor(784f * _CustomScale),
			(int) Math.Floor(50f * _CustomScale)
		);

		// Scale the footer OK, Cancel and Apply buttons
		button_OK.Font = new Font("Segoe UI", 9f * scaleMult, FontStyle.Regular, GraphicsUnit.Point, 0);
		button_OK.Margin = new Padding((int) Math.Floor(3f * _CustomScale));
		button_OK.MinimumSize = new Size(
			(int) Math.Floor(80f * _CustomScale),
			(int) Math.Floor(29f * _CustomScale)
		);
		button_OK.Size = new Size(
			(int) Math.Floor(80f * _CustomScale),
			(int) Math.Floor(29f * _CustomScale)
		);

		button_Cancel.Font = new Font("Segoe UI", 9f * scaleMult, FontStyle.Regular, GraphicsUnit.Point, 0);
		button_Cancel.Margin = new Padding((int) Math.Floor(3f * _CustomScale));
		button_Cancel.MinimumSize = new Size(
			(int) Math.Floor(80f * _CustomScale),
			(int) Math.Floor(29f * _CustomScale)
		);
		button_Cancel.Size = new Size(
			(int) Math.Floor(80f * _CustomScale),
			(int) Math.Floor(29f * _CustomScale)
		);
		
		button_Apply.Font = new Font("Segoe UI", 9f * scaleMult, FontStyle.Regular, GraphicsUnit.Point, 0);
		button_Apply.Margin = new Padding((int) Math.Floor(3f * _CustomScale));
		button_Apply.MinimumSize = new Size(
			(int) Math.Floor(80f * _CustomScale),
			(int) Math.Floor(29f * _CustomScale)
		);
		button_Apply.Size = new Size(
			(int) Math.Floor(80f * _CustomScale),
			(int) Math.Floor(29f * _CustomScale)
		);

		// Notify each page about any scaling change
		foreach (PreferencesPage page in pages.Values)
		{
			try
			{
				page.CustomScale = _CustomScale;
				page.InitialCustomScale = _InitialCustomScale;
			}
			catch (Exception ex)
			{
				TraceModule<MyTraceModuleInstaller>.TraceError("Exception: {0}", ex.Message);
			}
		}

		// Scale the currently visible page being displayed
		activePage?.PerformCustomScale();

		Invalidate();
		_CustomScaleInProgress = false;
	}
}
