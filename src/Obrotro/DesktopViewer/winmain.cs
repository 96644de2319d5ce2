/*
 * Keeps a resizable window locked to a remote session's aspect ratio while the user drags its
 * frame, and supplies a panel that can be alpha-blended. MainWindowAspectRatio finds the frame
 * padding as the size difference between an outer and an inner control. It converts the dragged
 * rectangle to client size, works out the matching other dimension with rounding up, and clamps
 * the pair to the form's minimum size and to the monitor bounds from MonitorInfo. It then rewrites
 * edges of the caller's RECT according to which edge or corner is dragged. TransparentPanel adds
 * the layered style at creation and reapplies its alpha whenever opacity or back color changes
 * after its handle exists.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

using Obrotro.DesktopViewer.Native;
using Obrotro.DesktopViewer.Utilities;

namespace Obrotro.DesktopViewer
{
    internal class MainWindowAspectRatio
    {
        /// <summary>
        /// The outer control is the window whose frame is dragged and the inner one is the area
        /// showing the session; their size difference is the frame padding.
        /// </summary>
        private readonly Control outerCtl;
        private readonly Control innerCtl;

        // Window Size Types
        private const int WMSZ_LEFT = 1;
        private const int WMSZ_RIGHT = 2;
        private const int WMSZ_TOP = 3;
        private const int WMSZ_TOPLEFT = 4;
        private const int WMSZ_TOPRIGHT = 5;
        private const int WMSZ_BOTTOM = 6;
        private const int WMSZ_BOTTOMLEFT = 7;
        private const int WMSZ_BOTTOMRIGHT = 8;

        public MainWindowAspectRatio(Control outerCtl, Control innerCtl)
        {
            this.outerCtl = outerCtl;
            this.innerCtl = innerCtl;
        }

        /// <summary>
        /// Paddings are read from the controls' current sizes on every call, not from the proposed
        /// rectangle, so all conversions assume the frame thickness stays the same while resizing.
        /// </summary>
        private int HorizontalPadding => outerCtl.Width - innerCtl.Width;
        private int VerticalPadding => outerCtl.Height - innerCtl.Height;

        private int ConvertHeightWindowToClient(int outerHeight)
        {
            return outerHeight - VerticalPadding;
        }

        private int ConvertWidthWindowToClient(int outerWidth)
        {
            return outerWidth - HorizontalPadding;
        }

        private int ConvertHeightClientToWindow(int innerHeight)
        {
            return innerHeight + VerticalPadding;
        }

        private int ConvertWidthClientToWindow(int innerWidth)
        {
            return innerWidth + HorizontalPadding;
        }

        /// <summary>
        /// Integer ceiling of WidthClient * Height / Width; for a 1000-pixel width and a 1920x1080
        /// session, (1080000 + 1919) / 1920 gives 563, where plain division would give 562.
        /// </summary>
        private static int CalculateRatioClientHeight(int WidthClient, Size Session)
        {
            return ((WidthClient * Session.Height) + (Session.Width - 1)) / Session.Width; /* Round up */
        }

        private static int CalculateRatioClientWidth(int HeightClient, Size Session)
        {
            return ((HeightClient * Session.Width) + (Session.Height - 1)) / Session.Height; /* Round up */
        }

        private int MinWindowWidth => outerCtl.MinimumSize.Width;
        private int MinWindowHeight => outerCtl.MinimumSize.Height;

        /// <summary>
        /// Turns a window width into the window height that keeps the session ratio, going through
        /// client size so the padding is not scaled.
        /// </summary>
        private int WindowHeightFromWidth(int WidthWindow, Size RemoteSession)
        {
            int CalcHeightClient = CalculateRatioClientHeight(ConvertWidthWindowToClient(WidthWindow), RemoteSession);
            return ConvertHeightClientToWindow(CalcHeightClient);
        }

        private int WindowWidthFromHeight(int HeightWindow, Size RemoteSession)
        {
            int CalcWidthClient = CalculateRatioClientWidth(ConvertHeightWindowToClient(HeightWindow), RemoteSession);
            return ConvertWidthClientToWindow(CalcWidthClient);
        }

        /// <summary>
        /// NewSize is the proposed window rectangle and is changed in place; DragFrom is one of the
        /// WMSZ edge or corner codes, and any other value leaves NewSize unchanged.
        /// </summary>
        public void DoSizingWindow(ref RECT NewSize, int DragFrom, Size RemoteSession)
        {
            // Get begin size.
            int CurrentHeightWindow = NewSize.Height;
            int CurrentWidthWindow = NewSize.Width;

            int CurrentHeightClient = ConvertHeightWindowToClient(CurrentHeightWindow);
            int CurrentWidthClient = ConvertWidthWindowToClient(CurrentWidthWindow);

            // Retrieve current Monitor Size from Framework to clamp resizing of window.
            MonitorInfo CurrentMonitor = new MonitorInfo(r => true);
            int MonitorHeight = CurrentMonitor.Bounds.Height;
            int MonitorWidth = CurrentMonitor.Bounds.Width;
            int MonitorBeginX = CurrentMonitor.Bounds.X;
            int MonitorBeginY = CurrentMonitor.Bounds.Y;

            // Calculate Window Height and Width from Client Height and Width respectively
            int IdealWidthClient = CalculateRatioClientHeight(CurrentWidthClient, RemoteSession);
            int IdealHeightWindow = ConvertHeightClientToWindow(IdealWidthClient);

            int IdealHeightClient = CalculateRatioClientWidth(CurrentHeightClient, RemoteSession);
            int IdealWidthWindow = ConvertWidthClientToWindow(IdealHeightClient);

            // Each clamp recomputes the partner dimension from the ratio, so later checks see the
            // adjusted pair; minimum limits are applied first and monitor limits last.
            bool Altered = false;

            if (IdealWidthWindow < MinWindowWidth)
            {
                IdealWidthWindow = MinWindowWidth;
                IdealHeightWindow = WindowHeightFromWidth(IdealWidthWindow, RemoteSession);
                Altered = true;
            }

            if (IdealHeightWindow < MinWindowHeight)
            {
                IdealHeightWindow = MinWindowHeight;
                IdealWidthWindow = WindowWidthFromHeight(IdealHeightWindow, RemoteSession);
                Altered = true;
            }

            if (IdealWidthWindow > MonitorWidth)
            {
                IdealWidthWindow = MonitorWidth;
                IdealHeightWindow = WindowHeightFromWidth(IdealWidthWindow, RemoteSession);
                Altered = true;
            }

            if (IdealHeightWindow > MonitorHeight)
            {
                IdealHeightWindow = MonitorHeight;
                IdealWidthWindow = WindowWidthFromHeight(IdealHeightWindow, RemoteSession);
                Altered = true;
            }

            // After a clamp, only the dragged edges move to the clamped size, keeping the opposite
            // edges anchored; a plain top or bottom drag skips the first switch, and a plain left
            // or right drag skips the second.
            if (Altered)
            {
                switch (DragFrom)
                {
                    case WMSZ_LEFT:
                    case WMSZ_TOPLEFT:
                    case WMSZ_BOTTOMLEFT:
                        NewSize.Left = NewSize.Right - IdealWidthWindow;
                        break;
                    case WMSZ_RIGHT:
                    case WMSZ_TOPRIGHT:
                    case WMSZ_BOTTOMRIGHT:
                        NewSize.Right = NewSize.Left + IdealWidthWindow;
                        break;
                    default:
                        break;
                }

                switch (DragFrom)
                {
                    case WMSZ_TOP:
                    case WMSZ_TOPLEFT:
                    case WMSZ_TOPRIGHT:
                        NewSize.Top = NewSize.Bottom - IdealHeightWindow;
                        break;
                    case WMSZ_BOTTOM:
                    case WMSZ_BOTTOMLEFT:
                    case WMSZ_BOTTOMRIGHT:
                        NewSize.Bottom = NewSize.Top + IdealHeightWindow;
                        break;
                    default:
                        break;
                }

                // Refreshing the current sizes lets ResizeUsingEdge compare against the clamped
                // rectangle rather than the size the user dragged to.
                CurrentHeightWindow = NewSize.Height;
                CurrentWidthWindow = NewSize.Width;
            }

            // Dragging a side keeps the user's width and fits the height around it; dragging the
            // top or bottom does the reverse for the width.
            if (DragFrom == WMSZ_RIGHT || DragFrom == WMSZ_LEFT)
            {
                NewSize = ResizeUsingEdge(NewSize, CurrentHeightWindow, IdealHeightWindow, MonitorHeight, MonitorBeginY, true);
                return;
            }
            else if (DragFrom == WMSZ_TOP || DragFrom == WMSZ_BOTTOM)
            {
                NewSize = ResizeUsingEdge(NewSize, CurrentWidthWindow, IdealWidthWindow, MonitorWidth, MonitorBeginX, false);
                return;
            }

            // For corner drags, the ideal ratio and the proposed ratio are compared by
            // cross-multiplying, with no division; with zero padding, a 1000x700 drag on a
            // 1920x1080 session gives ideals 563 and 1245, and 563000 < 871500 sets the height to
            // 563.
            if ((IdealHeightWindow * NewSize.Width) < (IdealWidthWindow * NewSize.Height))
            {
                if (DragFrom == WMSZ_BOTTOMLEFT || DragFrom == WMSZ_BOTTOMRIGHT)
                {
                    NewSize.Bottom = NewSize.Top + IdealHeightWindow;
                }
                else if (DragFrom == WMSZ_TOPRIGHT || DragFrom == WMSZ_TOPLEFT)
                {
                    NewSize.Top = NewSize.Bottom - IdealHeightWindow;
                }

                return;
            }
            else
            {
                if (DragFrom == WMSZ_TOPRIGHT || DragFrom == WMSZ_BOTTOMRIGHT)
                {
                    NewSize.Right = NewSize.Left + IdealWidthWindow;
                }
                else if (DragFrom == WMSZ_BOTTOMLEFT || DragFrom == WMSZ_TOPLEFT)
                {
                    NewSize.Left = NewSize.Right - IdealWidthWindow;
                }

                return;
            }
        }

        /// <summary>
        /// Sets the axis perpendicular to the dragged edge to CalcLengthEdge: Top and Bottom when
        /// GrabbedLeftOrRight is true, Left and Right otherwise, positioned against the monitor
        /// span that starts at MonitorBeginPos.
        /// </summary>
        private RECT ResizeUsingEdge(RECT NewSize, int LengthEdge, int CalcLengthEdge, int MonitorLength, int MonitorBeginPos, bool GrabbedLeftOrRight)
        {
            int BeginPos = GrabbedLeftOrRight ? NewSize.Top : NewSize.Left;
            int EndPos = GrabbedLeftOrRight ? NewSize.Bottom : NewSize.Right;
            // True when the window starts inside the monitor; the next flag is true when it ends
            // before the monitor's far side.
            bool WindowPastMonitorBegin = BeginPos >= MonitorBeginPos;
            bool WindowPastMonitorEnd = EndPos < MonitorBeginPos + MonitorLength;
            int Sizediff = CalcLengthEdge - LengthEdge;
            // Parity of the span's midpoint sum, 0 or 1, and -1 in C# when the sum is negative and
            // odd; it decides which side takes the odd pixel.
            int XorSum = (BeginPos + EndPos) % 2;

            if (CalcLengthEdge > LengthEdge)   //Growing the window
            {
                if (WindowPastMonitorBegin && WindowPastMonitorEnd) //We're not hitting a border, so let's center the window.
                {
                    // Example: Top 100, Bottom 500 growing to 451 gives a difference of 51 and a
                    // parity of 0, so Top moves up 25 to 75 and the new Bottom is 526.
                    BeginPos -= (Sizediff + XorSum) / 2;    //Half works because it's centered. We add the XorSum to make sure odd numbers are offset in the extra step.

                    if (BeginPos < MonitorBeginPos) //Hit the begin border
                    {
                        BeginPos = MonitorBeginPos;
                    }

                    if (BeginPos + CalcLengthEdge > MonitorBeginPos + MonitorLength) //hit the end border
                    {
                        BeginPos = MonitorBeginPos + MonitorLength - CalcLengthEdge;
                    }
                }
                else if (WindowPastMonitorBegin)    //Others are just moving the Begin Pos so the window stays inside
                {
                    // The window already passes the far side, so its end is held and it grows
                    // toward the start; if it starts before the monitor, BeginPos stays and it
                    // grows toward the end.
                    BeginPos = EndPos - CalcLengthEdge;
                }
            }
            else //It's shrinking the window, so let's just move the begin position up
            {
                if (WindowPastMonitorBegin && WindowPastMonitorEnd)     //Center Window slightly removed from center, only affecting begin point.
                {
                    // Sizediff is zero or negative here, and C# division truncates toward zero, so
                    // shrinking from 400 to 350 moves BeginPos 25 toward the end, taking half the
                    // loss from each side.
                    BeginPos -= (Sizediff - XorSum) / 2; //Half works because it's centered. We subtract the XorSum to make sure odd numbers are offset in the extra step.
                }
                else if (WindowPastMonitorEnd)
                {
                    // The window starts before the monitor but ends inside it, so the end is held
                    // and only the start moves in.
                    BeginPos = EndPos - CalcLengthEdge;
                }
            }

            // The end is always rebuilt from BeginPos plus the target length, so the new span is
            // exactly CalcLengthEdge long.
            if (GrabbedLeftOrRight)
            {
                NewSize.Top = BeginPos;
                NewSize.Bottom = BeginPos + CalcLengthEdge;
            }
            else
            {
                NewSize.Left = BeginPos;
                NewSize.Right = BeginPos + CalcLengthEdge;
            }

            return NewSize;
        }
    }

    /// <summary>
    /// A self-transparent panel.
    /// </summary>
    class TransparentPanel : Panel
    {
        /// <summary>
        /// Starts at 0, so once the handle exists the panel is fully transparent until Opacity is
        /// raised.
        /// </summary>
        private int _opacity = 0;

        protected override CreateParams CreateParams
        {
            get
            {
                var cp = base.CreateParams;
                // SetLayeredWindowAttributes only acts on windows with WS_EX_LAYERED, so the style
                // must be present when the handle is created.
                cp.ExStyle = cp.ExStyle | NativeConstants.WS_EX_LAYERED;
                return cp;
            }
        }

        protected override void CreateHandle()
        {
            // The attributes need a real handle, so they are applied right after the base call
            // creates it; this also covers values set before creation.
            base.CreateHandle();

            if (!DesignMode)
                SetWindowTransparencyAttributes();
        }

        public override Color BackColor
        {
            get => base.BackColor;
            set
            {
                // The old color is compared after assignment, so setting the same color, or
                // setting it before the handle exists, makes no native call.
                var oldBackColor = BackColor;

                base.BackColor = value;

                // Only set attributes if the value actually changed and
                // we're actually past initialization
                if (oldBackColor != BackColor && !DesignMode && IsHandleCreated)
                    SetWindowTransparencyAttributes();
            }
        }

        /// <summary>
        /// You can still use Opacity on the owner form to make whole window transparency.
        /// Use in combo to get partially transparent overlays on otherwise solid forms.
        /// </summary>
        public int Opacity
        {
            get
            {
                return _opacity;
            }

            set
            {
                // Clamped to 0 to 255 so it fits the byte alpha, for example 300 becomes 255 and
                // -5 becomes 0; only a real change triggers a native update.
                if (value < 0)
                    value = 0;
                if (value > 255)
                    value = 255;

                if (_opacity != value)
                {
                    _opacity = value;

                    if (!DesignMode && IsHandleCreated)
                        SetWindowTransparencyAttributes();
                }
            }
        }

        private void SetWindowTransparencyAttributes()
        {
            // Turns off BackColor's transparency (the TransparentKey must be opaque).
            var opaqueColor = Color.FromArgb(255, BackColor.R, BackColor.G, BackColor.B);
            // Only LWA_ALPHA is passed below, so this byte sets the opacity of the whole panel.
            byte alpha = (byte)Opacity;

            uint TransparencyColor;
            // Alpha 255 makes ToArgb negative, and unchecked keeps the cast to uint a bit
            // reinterpretation instead of an overflow error under checked arithmetic.
            unchecked
            {
                TransparencyColor = (uint)opaqueColor.ToArgb();
            }

            Windows.Win32.PInvoke.SetLayeredWindowAttributes(
                new Windows.Win32.Foundation.HWND(Handle),
                new Windows.Win32.Foundation.COLORREF(TransparencyColor),
                alpha,
                Windows.Win32.UI.WindowsAndMessaging.LAYERED_WINDOW_ATTRIBUTES_FLAGS.LWA_ALPHA);
        }
    }
}
