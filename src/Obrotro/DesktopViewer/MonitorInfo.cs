/*
 * Takes a snapshot of the screens that a caller-supplied filter accepts. It keeps their bounds in
 * a read-only list with the primary screen first, plus one rectangle that encloses all of them.
 * The second constructor builds the filter from a rectangle and keeps the screens that intersect
 * it. IsSameLayout compares two snapshots index by index, so both the number and the order of
 * monitors matter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Obrotro.Diagnostics.Tracing;

namespace Obrotro.DesktopViewer
{
    public class MonitorInfo
    {
        public delegate bool MonitorFilter(Rectangle r);
        private readonly IList<Rectangle> monitors;

        public MonitorInfo(MonitorFilter monitorIncludeFn)
        {
            var monitorList = new List<Rectangle>();
            // If there are no suitable monitors, we should just pretend that the only monitor is at 0, 0
            var bounds_topleft = new Point(int.MaxValue, int.MaxValue);
            // Starting the corners at the extreme int values means the first accepted screen
            // replaces both of them outright.
            var bounds_bottomright = new Point(int.MinValue, int.MinValue);

            // Push the primary monitor to the front of the list
            foreach (var screen in Screen.AllScreens)
            {
                // Each screen's bounds go to the filter, and only screens it accepts count toward
                // the list and the enclosing box.
                if ((bool) monitorIncludeFn.DynamicInvoke(screen.Bounds))
                {
                    // Find the bounding box around all monitors
                    bounds_topleft.X = Math.Min(screen.Bounds.Left, bounds_topleft.X);
                    bounds_topleft.Y = Math.Min(screen.Bounds.Top, bounds_topleft.Y);
                    // For example, screens (0,0,1920,1080) and (1920,0,1280,1024) give a top-left
                    // of (0,0) and a bottom-right of (3200,1080).
                    bounds_bottomright.X = Math.Max(screen.Bounds.Right, bounds_bottomright.X);
                    bounds_bottomright.Y = Math.Max(screen.Bounds.Bottom, bounds_bottomright.Y);

                    // Then make a list of monitor positions
                    if (screen.Primary == true)
                    {
                        // Inserting at index 0 keeps the primary screen first wherever it appears
                        // in Screen.AllScreens; the other screens keep their enumeration order.
                        monitorList.Insert(0, screen.Bounds);
                    }
                    else
                    {
                        monitorList.Add(screen.Bounds);
                    }
                }
            }

            // With no accepted screens the corners would still hold int.MaxValue and int.MinValue.
            if (monitorList.Count == 0)
            {
                // Resetting both corners to the origin gives an empty Bounds at (0,0) instead of a
                // negative size.
                bounds_topleft = bounds_bottomright = Point.Empty;
            }

            // The size is the difference between the corners, so the example above yields a 3200
            // by 1080 rectangle at (0,0).
            var bounds_size = new Size(bounds_bottomright.X - bounds_topleft.X, bounds_bottomright.Y - bounds_topleft.Y);
            Bounds = new Rectangle(bounds_topleft, bounds_size);
            monitors = monitorList.AsReadOnly();
        }

        /// <summary>
        /// IntersectsWith is false for screens that only touch an edge of intersectBounds, so those
        /// screens are left out.
        /// </summary>
        public MonitorInfo(Rectangle intersectBounds)
            : this(r => intersectBounds.IntersectsWith(r))
        {
        }

        public Rectangle Bounds { get; private set; }

        public IList<Rectangle> Monitors
        {
            get { return monitors; }
        }

        public bool IsSameLayout(MonitorInfo other)
        {
            if (other == null)
            {
                return false;
            }

            if (Monitors.Count != other.Monitors.Count)
            {
                TraceModule<MyTraceModuleInstaller>.TraceInformation(TC.GenerateForMethod(), "Equals : Monitor count {0} is different from other one {1}", Monitors.Count, other.Monitors.Count);
                return false;
            }

            for (int index = 0; index < Monitors.Count; index++)
            {
                // Rectangle equality compares location and size, so a monitor that moved or was
                // resized at the same index counts as a different layout.
                if (!Monitors[index].Equals(other.Monitors[index]))
                {
                    TraceModule<MyTraceModuleInstaller>.TraceInformation(TC.GenerateForMethod(), "Equals : Monitor layout is different on monitor {0}", index);
                    return false;
                }
            }

            return true;
        }
    }
}
