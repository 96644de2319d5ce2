/*
 * Shows a small borderless grip-bar form above a parent toolbar that the user can drag sideways.
 * Mouse down records where the bar was grabbed. Mouse move turns the pointer into a target
 * top-left point, clamps the tag to the parent display's inner top edge (windowed) or to the top
 * of the screen under the pointer (fullscreen), and shifts the toolbar whenever the tag would
 * leave its span. Mouse up saves the toolbar screen and raises MoveFinished. Offsets from the
 * parent are kept separately for windowed and fullscreen mode. WM_DPICHANGED rescaling is deferred
 * while a move/size modal loop runs.
 */
using Obrotro.DesktopViewer.Native;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Obrotro.DesktopViewer.Properties;
using Obrotro.Diagnostics.Tracing;

namespace Obrotro.DesktopViewer;

using System.Collections.Generic;
using System.Drawing;

using static Obrotro.Diagnostics.Tracing.TraceModule<MyTraceModuleInstaller>;

/// <summary>
/// User-initiated closing is cancelled in OnFormClosing, so the form stays alive until it is
/// disposed.
/// </summary>
internal class CommonToolbarTag : Form
{
	private const short gripBarLength = 116;

	private const short gripBarHeight = 16;

	private IContainer components;
	private CommonToolbar ParentToolbar;
	internal Fader fader;
	private ToolTip clickToolTip;
	internal PictureBox gripBarImage;
	/// <summary>
	/// True between mouse down and mouse up; DragPoll and the offset updates in Grip_MouseMove do
	/// nothing while it is false.
	/// </summary>
	private bool dragging;
	/// <summary>
	/// Pointer position inside the tag at mouse down; subtracting it from the screen point keeps
	/// the tag from jumping so its left edge sits under the grab point.
	/// </summary>
	private int GripGrabOffsetX = 0;
	private int GripGrabOffsetY = 0;
	/// <summary>
	/// Set once the pointer X differs from the grab X during a drag; it is already reset to false
	/// when MoveFinished is raised.
	/// </summary>
	public bool MovedWhilstDragging { get; private set; } = false;
	public event EventHandler MoveFinished;

	public CommonToolbarTag(CommonToolbar parent)
	{
		using var _ = TraceEntryExit();

		// These keep int.MinValue until a drag or SetRelativeLocationToParent records a real
		// offset.
		WindowedRelativeXToParent = int.MinValue;
		WindowedRelativeYToParent = int.MinValue;

		FullscreenRelativeXToParent = int.MinValue;
		FullscreenRelativeYToParent = int.MinValue;

		ParentToolbar = parent;
		WindowedMode = true;
		this.InitializeComponent();
		// Uses the designer width set by InitializeComponent; a 400-pixel toolbar and a 118-pixel
		// tag give x = 141.
		base.Location = new Point((parent.Width - base.Width) / 2, 0);
		fader = new Fader(this);
		base.Opacity = (double)fader.START_OPACITY;
		clickToolTip.SetToolTip(
			this,
			string.Format(CultureInfo.CurrentUICulture, Resources.ClickToShowToolbar)
		);
		clickToolTip.SetToolTip(
			gripBarImage,
			string.Format(CultureInfo.CurrentUICulture, Resources.ClickToShowToolbar)
		);

		// Reading Handle creates the window; a window at 120 DPI gives a scale of 120 / 96 = 1.25.
		_CustomScale = NativeMethods.GetDpiForWindow(Handle) / (float)DpiConstants.DEFAULT_DPI_96;
		TraceInformation("DPI: [CurrentScale: {0}]", _CustomScale);
	}

	/// <summary>
	/// Offsets of the tag's top-left from the parent display location (windowed) or from the
	/// toolbar screen's bounds (fullscreen).
	/// </summary>
	public int WindowedRelativeXToParent;
	public int WindowedRelativeYToParent;
	public int FullscreenRelativeXToParent;
	public int FullscreenRelativeYToParent;
	private bool WindowedMode;
	private float _CustomScale = 1f;
	/// <summary>
	/// Suggested rectangle from the last WM_DPICHANGED; while it is Empty, PerformCustomScale only
	/// resizes the grip image.
	/// </summary>
	private Rectangle _CustomScaleNewWindowSize = Rectangle.Empty;
	/// <summary>
	/// Scale captured when a move/size modal loop starts; HandleWmExitSizeMove compares it with
	/// _CustomScale.
	/// </summary>
	private float _CustomScaleBeforeSizeMove = 1f;

	private void CombinedMouseLeave(object sender, EventArgs e)
	{
		// While the parent's grip bar is down, leaving does not fade the tag out.
		if (!ParentToolbar.GripBarDown)
		{
			ForceFade(false);
		}
	}

	private void CombinedMouseEnter(object sender, EventArgs e)
	{
		ForceFade(true);
	}

	internal void ForceFade(bool fadeIn)
	{
		if (fadeIn)
		{
			fader.FadeInOnMouseEnter(this, EventArgs.Empty);
		}
		else
		{
			fader.FadeOutOnMouseLeave(this, EventArgs.Empty);
		}
	}

	public void PerformCustomScale()
	{
		using var _ = TraceEntryExit();

		TraceInformation("Performing custom scaling: [Scale: {0}]", _CustomScale);
		if (_CustomScaleInProgress)
		{
			TraceInformation("    Ignoring custom scale request.");
			return;
		}

		// A request that arrives while scaling is running is dropped rather than queued.
		_CustomScaleInProgress = true;

		SuspendLayout();

		if (_CustomScaleNewWindowSize != Rectangle.Empty)
		{
			TraceInformation("    Size before scaling = {0}", Size);
			// Applies only the suggested size; the flags keep the position, Z-order and activation
			// unchanged.
			NativeMethods.SetWindowPos(
				Handle,
				IntPtr.Zero,
				0,
				0,
				_CustomScaleNewWindowSize.Width,
				_CustomScaleNewWindowSize.Height,
				SetWindowPosFlags.SWP_NOMOVE | SetWindowPosFlags.SWP_NOZORDER | SetWindowPosFlags.SWP_NOACTIVATE
			);
			TraceInformation("    Size after scaling = {0}", Size);
		}

		// The width uses 118 rather than gripBarLength so that it matches the designer size. At a
		// scale of 1.25 this gives 147 x 20.
		gripBarImage.Size = new Size((int)Math.Floor(118f * _CustomScale), (int)Math.Floor(gripBarHeight * _CustomScale));

		ResumeLayout();

		Invalidate();

		_CustomScaleInProgress = false;
	}

	/// <summary>
	/// Returns the first toolbar edge named "WindowOuterBottom", or null. PositionBar uses its
	/// Origin.Y as the tag's Y and its Length as the toolbar span.
	/// </summary>
	private Edge GetTopEdge()
	{
		var res = default(Edge);
		foreach (Edge edge in ParentToolbar.GetEdges())
		{
			if (edge.Name == "WindowOuterBottom")
			{
				res = edge;
				break;
			}
		}

		return res;
	}

	/// <summary>
	/// Converts each monitor rectangle from parent-display coordinates to screen coordinates.
	/// Returns an upward edge along the top of the first rectangle whose screen equals s. Returns
	/// null when s or the rectangle list is null or nothing matches.
	/// </summary>
	private Edge GetScreenEdge(Screen s)
	{
		var res = default(Edge);

		if (s == null)
			return null;

		var monRects = ParentToolbar.parentDisplay.MonitorRectangles;

		if (monRects == null)
			return null;

		foreach (var r in monRects)
		{
			var parentRelativeMonitorScreenLocation = r.Location;
			var monitorScreenLocation = ParentToolbar.parentDisplay.PointToScreen(parentRelativeMonitorScreenLocation);
			var monitorScreenRectangle = new Rectangle(monitorScreenLocation, r.Size);

			if (s.Equals(Screen.FromRectangle(monitorScreenRectangle)))
			{
				res = new Edge(monitorScreenRectangle.Location, monitorScreenRectangle.Width, EdgeDirection.Up, "ScreenOuterTop", true);
				break;
			}
		}

		return res;
	}

	private Edge GetInnerTop(IEnumerable<Edge> edges)
	{
		var res = default(Edge);
		foreach (Edge edge in edges)
		{
			if (edge.Name == "WindowInnerTop")
			{
				res = edge;
				break;
			}
		}

		return res;
	}

	private void DragPoll(Point p)
	{
		if (!dragging)
		{
			return;
		}

		// Passes null through when no matching edge exists; PositionBar then returns without
		// moving anything.
		PositionBar(GetTopEdge(), p);
	}

	/// <summary>
	/// Clamps p.X to the top edge so the whole tag stays on it. With origin 100, length 800 and
	/// width 118, x = 50 becomes 100 and x = 900 becomes 782.
	/// </summary>
	private void PositionBar(Edge edge, Point p)
	{
		if (edge == null) return;
		var tagLocation = default(Point);
		// The grab offset is added back so that the screen lookup uses the pointer's X rather than
		// the tag's left edge.
		var adjustedP = new Point(p.X + GripGrabOffsetX, p.Y);

		if (WindowedMode)
		{
			var parentEdges = ParentToolbar.parentDisplay.GetEdges();
			var innerTop = GetInnerTop(parentEdges);

			if (innerTop != null)
			{
				tagLocation.X = Math.Min(Math.Max(p.X, innerTop.Origin.X), innerTop.Origin.X + innerTop.Length - base.Width);
				tagLocation.Y = edge.Origin.Y;

				Point toolbarLocation = ParentToolbar.ToolbarCenteredPosition();
				// Drags the toolbar along with the tag. With the toolbar at 300 and span 400, a
				// tag at 650 ends at 768 > 700, so the toolbar moves to 650 + 118 - 400 = 368.
				if (tagLocation.X < toolbarLocation.X)
				{
					toolbarLocation.X = tagLocation.X;
				} else if (tagLocation.X + base.Width > toolbarLocation.X + edge.Length)
				{
					toolbarLocation.X = tagLocation.X + base.Width - edge.Length;
				}
				ParentToolbar.Location = toolbarLocation;
			}
		}

		if (!WindowedMode)
		{
			// PBI 51175: Need to consider the screen the tool bar is being drag to, instead the screen its on.
			// edge case: the mouse position will be outside the tool bar bounds, when the tool is being drag to farRight
			// of the screen, the mouse lose the y position slightly out the screen bounds and this will result in a
			// existing screen to be return and not what we expect
			var screen = ParentToolbar.ScreenFromTopLeftPoint(adjustedP);
			var screenTopEdge = GetScreenEdge(screen);
			if (screenTopEdge != null)
			{
				tagLocation.X = Math.Min(Math.Max(p.X, screenTopEdge.Origin.X), screenTopEdge.Origin.X + screenTopEdge.Length - base.Width);
				tagLocation.Y = edge.Origin.Y;

				Point toolbarLocation = ParentToolbar.ToolbarCenteredPosition(screen);
				if (tagLocation.X < toolbarLocation.X)
				{
					toolbarLocation.X = tagLocation.X;
				}
				else if (tagLocation.X + base.Width > toolbarLocation.X + edge.Length)
				{
					toolbarLocation.X = tagLocation.X + base.Width - edge.Length;
				}
				ParentToolbar.Location = toolbarLocation;
			}
		}

		// Location is only assigned when it differs, which skips a redundant move.
		if (Location != tagLocation)
		{
			Location = tagLocation;
		}

		// Stores the clamped position as the offset for the current window state.
		SetRelativeLocationToParent();
	}

	private void Grip_MouseMove(object sender, MouseEventArgs e)
	{
		var clientPoint = e.Location;
		var screenPoint = base.PointToScreen(clientPoint);
		// Both conditions must hold, so moves before a mouse down never set the flag.
		if ((clientPoint.X != GripGrabOffsetX) && dragging)
		{
			MovedWhilstDragging = true;
		}
		if (dragging)
		{
			// In fullscreen, a null ToolBarScreen falls back to Point.Empty, so the offset becomes
			// screen-absolute.
			Point parentOrigin = WindowedMode ? ParentToolbar.parentDisplay.Location : ParentToolbar.ToolBarScreen?.Bounds.Location ?? Point.Empty;
			if (WindowedMode)
			{
				// Calculate location of tool bar relative to parent.
				WindowedRelativeXToParent = screenPoint.X - clientPoint.X - parentOrigin.X;
				WindowedRelativeYToParent = screenPoint.Y - clientPoint.Y - parentOrigin.Y;
			}
            else
            {
				// Calculate location of tool bar relative to parent.
				FullscreenRelativeXToParent = screenPoint.X - clientPoint.X - parentOrigin.X;
				FullscreenRelativeYToParent = screenPoint.Y - clientPoint.Y - parentOrigin.Y;
			}
		}
		// Turns the pointer position into the tag's intended top-left.
		screenPoint.X -= GripGrabOffsetX;
		screenPoint.Y -= GripGrabOffsetY;
		DragPoll(screenPoint);
	}

	private void Grip_MouseDown(object sender, MouseEventArgs e)
	{
		// The same handler serves the form and the image; the image sits at (0,0) with no margin,
		// so both report the same coordinates.
		GripGrabOffsetX = e.X;
		GripGrabOffsetY = e.Y;
		dragging = true;
		MovedWhilstDragging = false;
	}

	private void Grip_MouseUp(object sender, MouseEventArgs e)
	{
		// Even a click without movement saves the toolbar screen and raises MoveFinished.
		dragging = false;
		MovedWhilstDragging = false;
		OnMoveFinished();
	}

    private void OnMoveFinished()
    {
        ParentToolbar.SaveToolBarScreen(Location);
        MoveFinished?.Invoke(this, EventArgs.Empty);
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
	{
		if (e.CloseReason == CloseReason.UserClosing)
		{
			e.Cancel = true;
		}
		base.OnFormClosing(e);
	}

	internal void UpdateTooltip(bool gripBarDown, bool showOnHover)
	{
		// In show-on-hover mode with the bar up, all tooltips are removed; otherwise the text
		// reflects what a click will do.
		if (showOnHover && !gripBarDown)
		{
			clickToolTip.RemoveAll();
		}
		else
		{
			string text = string.Format(
				CultureInfo.CurrentUICulture,
				gripBarDown ? Resources.ClickToHideToolbar : Resources.ClickToShowToolbar
			);
			clickToolTip.SetToolTip(this, text);
			clickToolTip.SetToolTip(gripBarImage, text);
		}
	}

	internal void SetRelativeLocationToParent()
	{
		// Set pixel relative location of toolbar so it can be repositioned after fullscreen toggle.
		try
		{
			// Uses the display's own window state, not WindowedMode. In fullscreen, a null
			// ToolBarScreen throws, and the catch below traces the exception.
			var isWindowedMode = ParentToolbar.parentDisplay.InternalWindowState == InternalWindowStates.Windowed;

			// Determine the offset relative to current parent form.
			var parentFormLocation = isWindowedMode ? ParentToolbar.parentDisplay.Location : ParentToolbar.ToolBarScreen.Bounds.Location;
			
			if (isWindowedMode)
			{
				// Calculate location of tool bar relative to parent.
				WindowedRelativeXToParent = Location.X - parentFormLocation.X;
				WindowedRelativeYToParent = Location.Y - parentFormLocation.Y;
			}
			else
			{
				// Calculate location of tool bar relative to parent.
				FullscreenRelativeXToParent = Location.X - parentFormLocation.X;
				FullscreenRelativeYToParent = Location.Y - parentFormLocation.Y;
			}
		}
		catch (Exception e)
		{
			TraceError("Failed to set relative location with respect to parent.  Exception: {0}", e);
		}
	}
	internal void WindowModeChanged(bool maximised)
	{
		// Acts only on a real change: windowed while becoming maximised, or fullscreen while being
		// restored. Exceptions are swallowed without tracing.
		if (WindowedMode == maximised)
		{
			WindowedMode = !maximised;
			try
			{
				ParentToolbar.SetToolBarScreen();

                // Initially reposition the bar and then fix the position based on the gripbar center position as the 
                // gripbar could lose of focus due to the position
                ParentToolbar.RepositionBar();

				if (maximised)
				{
					// Keeps X and snaps Y to the top of the screen containing the tag.
					var newLocation = new Point(Location.X, Screen.FromPoint(Location).Bounds.Location.Y);
					Location = newLocation;
					SetRelativeLocationToParent();
                }
			}
			catch (Exception)
			{
			}
		}
	}

    protected override void WndProc(ref Message m)
    {
        try
        {
            // These three messages are not passed to base.WndProc. Exceptions from any handler are
            // traced and swallowed.
            switch (m.Msg)
            {
                case WindowsMessageConstants.WM_ENTERSIZEMOVE:
                    HandleWmEnterSizeMove(ref m);
                    break;
                case WindowsMessageConstants.WM_EXITSIZEMOVE:
                    HandleWmExitSizeMove(ref m);
                    break;
                case WindowsMessageConstants.WM_DPICHANGED:
                    HandleWmDpiChanged(ref m);
                    break;
                default:
                    base.WndProc(ref m);
                    break;
            }
        }
        catch (Exception e)
        {
            TraceError("Exception: {0}", e);
        }
    }

    private bool _CustomScaleInProgress;
    private bool _SizeOrMoveInProgress;

    private void HandleWmDpiChanged(ref Message m)
    {
        using var _ = TraceEntryExit();
        TraceVerbose("Received: {0}", m);

        // The low word of wParam carries the new DPI; 144 gives a scale of 1.5.
        var rawDpi = m.WParam.ToInt32() & 0xffff;
        TraceInformation("New DPI: {0}", rawDpi);

        var newWindowRect = (RECT)Marshal.PtrToStructure(m.LParam, typeof(RECT));
        TraceInformation("Suggested position and size rectangle: {0}", newWindowRect);

        _CustomScale = rawDpi / (float)DpiConstants.DEFAULT_DPI_96;
        TraceInformation("CustomScale: {0}", _CustomScale);

        // Scale and rectangle are stored even when rescaling is deferred, so the exit handler can
        // apply them later.
        _CustomScaleNewWindowSize = new Rectangle(newWindowRect.Left, newWindowRect.Top, newWindowRect.Width, newWindowRect.Height);

        if (_SizeOrMoveInProgress)
        {
            TraceInformation("Ignoring WM_DPICHANGED message because size/move is in progress.");
            return;
        }
        else
        {
            PerformCustomScale();
        }

        m.Result = IntPtr.Zero;
    }

    private void HandleWmEnterSizeMove(ref Message m)
    {
        TraceInformation("Entering moving or sizing modal loop.");
        TraceInformation("  Location: {0}", Location);
        TraceInformation("  Size: {0}", Size);
        _SizeOrMoveInProgress = true;
        // Uses the same DPI formula as the constructor, so the comparison at exit is
        // like-for-like.
        _CustomScaleBeforeSizeMove = NativeMethods.GetDpiForWindow(Handle) / (float)DpiConstants.DEFAULT_DPI_96;
    }

    private void HandleWmExitSizeMove(ref Message m)
    {
        TraceInformation("Exiting moving or sizing modal loop.");
        TraceInformation("  Location: {0}", Location);
        TraceInformation("  Size: {0}", Size);
        // Rescales only if a WM_DPICHANGED during the loop changed the scale, for example when the
        // tag is dragged from a 96 DPI monitor to a 144 DPI one.
        if (_CustomScale != _CustomScaleBeforeSizeMove)
        {
            PerformCustomScale();
        }
        // The flag is cleared after scaling, so DPI messages during that scaling are still
        // deferred.
        _SizeOrMoveInProgress = false;
    }

    protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			components?.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// The back colour equals TransparencyKey, so only the grip image shows. The form and the image
	/// wire the same mouse handlers.
	/// </summary>
	private void InitializeComponent()
	{
		components = new Container();
		clickToolTip = new ToolTip(components);
		gripBarImage = new PictureBox();
		((ISupportInitialize)gripBarImage).BeginInit();
		SuspendLayout();
		clickToolTip.ShowAlways = true;
		gripBarImage.Image = Resources._025_GrabBarUp90__h32bit_188x16whiteblocks;
		gripBarImage.Location = new Point(0, 0);
		gripBarImage.Margin = new Padding(0);
		gripBarImage.Name = "gripBarImage";
		gripBarImage.Size = new Size(118, gripBarHeight);
		gripBarImage.SizeMode = PictureBoxSizeMode.StretchImage;
		gripBarImage.TabIndex = 0;
		gripBarImage.TabStop = false;
		gripBarImage.MouseDown += new MouseEventHandler(Grip_MouseDown);
		gripBarImage.MouseEnter += new EventHandler(CombinedMouseEnter);
		gripBarImage.MouseLeave += new EventHandler(CombinedMouseLeave);
		gripBarImage.MouseMove += new MouseEventHandler(Grip_MouseMove);
		gripBarImage.MouseUp += new MouseEventHandler(Grip_MouseUp);
		base.AutoScaleDimensions = new SizeF(96f, 96f);
		base.AutoScaleMode = AutoScaleMode.Dpi;
		base.AutoValidate = AutoValidate.EnableAllowFocusChange;
		base.BackColor = Color.FromArgb(0, 0, 42);
		base.ClientSize = new Size(118, gripBarHeight);
		base.ControlBox = false;
		base.Controls.Add(this.gripBarImage);
		base.Cursor = Cursors.Hand;
		this.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
		base.FormBorderStyle = FormBorderStyle.None;
		base.Name = "CommonToolbarTag";
		base.ShowIcon = false;
		base.ShowInTaskbar = false;
		base.StartPosition = FormStartPosition.Manual;
		base.TransparencyKey = Color.FromArgb(0, 0, 42);
		base.MouseDown += new MouseEventHandler(this.Grip_MouseDown);
		base.MouseEnter += new EventHandler(this.CombinedMouseEnter);
		base.MouseLeave += new EventHandler(this.CombinedMouseLeave);
		base.MouseMove += new MouseEventHandler(this.Grip_MouseMove);
		base.MouseUp += new MouseEventHandler(this.Grip_MouseUp);
		((ISupportInitialize)gripBarImage).EndInit();
		ResumeLayout(false);
	}
}
