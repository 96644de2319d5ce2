using System.Drawing;

namespace Obrotro.DesktopViewer
{
    /// <summary>
    /// One part of the window that the session treats as a monitor: its rectangle as fractions of
    /// the window (0 to 1) and its DPI.
    /// </summary>
    public class ArtificialMonitor
    {
        public ArtificialMonitor(RectangleF layoutRect, float dpi)
        {
            LayoutRect = layoutRect;
            DPI = dpi;
        }

        public RectangleF LayoutRect { get; }
        public float DPI { get; }
    }

    /// <summary>
    /// The monitors the window is split into, which of them is primary, and whether the layout is
    /// set at all (an unset layout leaves the session one monitor per real monitor).
    /// </summary>
    public class ArtificialMonitorLayout
    {
        public static readonly ArtificialMonitorLayout OneMonitor =
            new ArtificialMonitorLayout(new[] { new ArtificialMonitor(new RectangleF(0, 0, 1, 1), Native.DpiConstants.DEFAULT_DPI_96) }, 0, false);

        public ArtificialMonitorLayout(ArtificialMonitor[] artificialMonitors, int primaryMonitor, bool setLayout)
        {
            ArtificialMonitors = artificialMonitors;
            PrimaryMonitor = primaryMonitor;
            SetLayout = setLayout;
        }

        public ArtificialMonitor[] ArtificialMonitors { get; }
        public int ArtificialMonitorCount => ArtificialMonitors.Length;
        public int PrimaryMonitor { get; }
        public bool SetLayout { get; }
    }
}
