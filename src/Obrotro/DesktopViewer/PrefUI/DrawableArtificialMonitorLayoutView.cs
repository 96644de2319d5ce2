/*
 * Shows a set of artificial monitors as rectangles in fractions of the control (0 to 1 on each
 * axis), and lets the user split them with the mouse and pick a primary one. Mouse moves find the
 * monitor under the cursor and build a snapped two-part preview in ulLayoutRect and brLayoutRect.
 * A left click turns that preview into two monitors, and a right click makes the monitor under the
 * cursor primary. Each monitor has a DpiSettingsDialog in a parallel list, and dialog i is kept on
 * monitor i. Painting merges the monitors' inner edges into labelled split lines.
 */
using Obrotro.Settings.Library;
using Obrotro.DesktopViewer.Native;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static Obrotro.Diagnostics.Tracing.TraceModule<Obrotro.DesktopViewer.PrefUI.MyTraceModuleInstaller>;

namespace Obrotro.DesktopViewer.PrefUI
{
    /// <summary>
    /// User control that holds the monitor list, the primary index and the DPI dialogs. Edits made
    /// through its mouse handlers and dialogs raise ArtificialMonitorLayoutChanged.
    /// </summary>
    public class DrawableArtificialMonitorLayoutView : UserControl
    {
        public DrawableArtificialMonitorLayoutView()
        {
            using EntryExitTracker ent = TraceEntryExit();

            // Starts with one monitor that covers the whole control.
            RectangleF defaultMonitor = new RectangleF(0, 0, 1, 1);
            // Reading Handle creates the window handle here, so the DPI comes from the control's
            // own window graphics.
            using (Graphics graphics = Graphics.FromHwnd(Handle))
            {
                artificialMonitors.Add(new ArtificialMonitor(defaultMonitor, graphics.DpiX));
            }

            primaryMonitor = 0;
            // Until the first mouse move, the split and right-click target is this single monitor.
            splittedArtificialMonitor = artificialMonitors[primaryMonitor];

            InitializeComponent();
            // Double buffering with user painting avoids flicker from the Invalidate calls on
            // every mouse move.
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);

            // Scale the control was laid out for: for example, auto-scale dimensions of 96 give
            // 1.0.
            _InitialCustomScale = CurrentAutoScaleDimensions.Width / DpiConstants.DEFAULT_DPI_96;
            // Scale of the window's actual DPI: for example, 144 DPI gives 1.5. The ratio of the
            // two later drives the label font size.
            _CustomScale = (float)NativeMethods.GetDpiForWindow(Handle) / DpiConstants.DEFAULT_DPI_96;
            PerformCustomScale(_CustomScale, _InitialCustomScale);
        }

        [Browsable(true)]
        public event EventHandler ArtificialMonitorLayoutChanged;

        /// <summary>
        /// Adds one dialog per monitor, in list order. AddDPIDialog needs the dialog list to hold
        /// exactly i entries before call i, so it must be empty here, for example after
        /// ClearDPIDialogs.
        /// </summary>
        internal void LoadDPIDialogs()
        {
            for (int i = 0; i < artificialMonitors.Count(); ++i)
            {
                AddDPIDialog(i);
            }
        }

        internal void ClearDPIDialogs()
        {
            // Each dialog is removed from the child controls and disposed, so none stays on screen
            // or attached to its DpiSet handler.
            dpiSettingsDialogList.ForEach((dialog) =>
            {
                Controls.Remove(dialog);
                dialog.Dispose();
            });
            dpiSettingsDialogList.Clear();
        }

        internal void Clear()
        {
            using EntryExitTracker ent = TraceEntryExit();
            // Clear uses a fixed 100, unlike the constructor, which reads the window's DPI.
            float DPI = 100; // use 100% scaling as default

            artificialMonitors.Clear();
            // Dialogs go before the new monitor is added, so the dialog list is empty and dialog 0
            // lines up with monitor 0.
            ClearDPIDialogs();

            RectangleF defaultMonitor = new RectangleF(0, 0, 1, 1);
            artificialMonitors.Add(new ArtificialMonitor(defaultMonitor, DPI));

            primaryMonitor = 0;
            AddDPIDialog(primaryMonitor);

            ChangePrimaryMonitorLabel();
            // Marks the layout as not set by the user, unlike split, primary and DPI changes,
            // which set it to true.
            setLayout = false;
            OnArtificialMonitorLayoutChanged(EventArgs.Empty);

            Invalidate();
        }

        /// <summary>
        /// Only stores the orientation. The preview keeps its old shape until the next mouse move
        /// calls UpdateSplitState.
        /// </summary>
        internal void SetSplitOrientation(Orientation splitOrientation)
        {
            TraceInformation("Setting split orientation: [old: {0}, new: {1}]",
                this.splitOrientation,
                splitOrientation);

            this.splitOrientation = splitOrientation;
        }

        /// <summary>
        /// The event always carries EventArgs.Empty, whatever e is passed in.
        /// </summary>
        protected void OnArtificialMonitorLayoutChanged(EventArgs e)
        {
            using (TraceEntryExit())
            {
                ArtificialMonitorLayoutChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // Hides the dashed preview once the cursor leaves the control.
            canSplit = false;
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            mouseLocation = e.Location;

            // Moves outside the client area are ignored. UpdateSplitState throws if no monitor
            // contains the point.
            if (ClientRectangle.Contains(e.Location))
            {
                UpdateSplitState();
                Invalidate();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            switch (e.Button)
            {
                // Left button splits the hovered monitor. Right button makes it primary. Other
                // buttons do nothing.
                case MouseButtons.Left:
                    OnMouseDownLeftButton(e);
                    break;

                case MouseButtons.Right:
                    OnMouseDownRightButton(e);
                    break;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            using (Pen borderPen = new Pen(SystemColors.ControlText, 2 * _CustomScale))
            {
                // Outer border at twice the scaled width. DrawLayout skips edges at 0 and 1
                // because this border already shows them.
                g.DrawRectangle(borderPen, 0, 0, Width, Height);

                DrawLayout(g);

                // The preview line is drawn only while the hovered split is allowed.
                if (canSplit)
                {
                    using (Pen splitLinePen = new Pen(SystemColors.ControlText, 1))
                    {
                        // GDI+ multiplies dash lengths by the pen width. With width 1 this gives 4
                        // px on and 2 px off, scaled by DPI.
                        splitLinePen.DashPattern = new float[] { 4 * _CustomScale, 2 * _CustomScale, 4 * _CustomScale, 2 * _CustomScale };
                        // The preview runs from the lower/right part's top-left to the upper/left
                        // part's bottom-right. For a horizontal split at y this is (Left, y) to
                        // (Right, y). For a vertical split at x it is (x, Top) to (x, Bottom).
                        DrawSplitLine(g, splitLinePen, new SplitLine(brLayoutRect.Location, new PointF(ulLayoutRect.Right, ulLayoutRect.Bottom)));
                    }
                }
            }
        }

        private void OnMouseDownLeftButton(MouseEventArgs e)
        {
            if (canSplit) 
            {
                // Any accepted split marks the layout as user-set.
                setLayout = true;
                OnArtificialMonitorLayoutChanged(EventArgs.Empty);
                Split();
                // Recomputes the preview against the new monitors at the same cursor position, so
                // the next click targets one of the new parts.
                UpdateSplitState();
                // Split appends the lower/right part last, so it gets the new dialog. The
                // upper/left part keeps the dialog moved there by Split.
                int splittedIndex = artificialMonitors.Count() - 1;
                AddDPIDialog(splittedIndex);
                Invalidate();
            }
        }

        private void OnMouseDownRightButton(MouseEventArgs e)
        {
            // The target is the monitor last found under the cursor by UpdateSplitState, not a
            // fresh hit test at e.Location.
            if (ChangePrimaryMonitor())
            {
                setLayout = true;
                OnArtificialMonitorLayoutChanged(EventArgs.Empty);
                Invalidate();
            }
        }

        /// <summary>
        /// Appends a dialog, then addresses it as dpiSettingsDialogList[monIndex]. This only hits
        /// the new dialog when the list held exactly monIndex entries before the call.
        /// </summary>
        private void AddDPIDialog(int monIndex)
        {
            ArtificialMonitor artificialMonitor = artificialMonitors[monIndex];
            dpiSettingsDialogList.Add(new DpiSettingsDialog(artificialMonitor.DPI));
            Rectangle drawRect = Denormalize(artificialMonitor.LayoutRect);
            // Places the dialog at a DPI-scaled offset from the monitor's top-left pixel.
            dpiSettingsDialogList[monIndex].Location =
                new Point(drawRect.X + _DpiSettingsDialog_LocationOffset.X, drawRect.Y + _DpiSettingsDialog_LocationOffset.Y);
            dpiSettingsDialogList[monIndex].DpiSet += (object sender, EventArgs e) =>
            {
                // The DPI is written to the monitor this dialog was made for, matched by top-left
                // location, which its upper/left part keeps through a split. The monitor is
                // replaced by a new instance with the same rectangle.
                int monIndex = artificialMonitors.FindIndex(mon => (mon.LayoutRect.Location == artificialMonitor.LayoutRect.Location));
                ArtificialMonitor oldMonitor = artificialMonitors[monIndex];
                ArtificialMonitor newMonitor = new ArtificialMonitor(oldMonitor.LayoutRect, (sender as DpiSettingsDialog).DPI);
                artificialMonitors[monIndex] = newMonitor;
                setLayout = true;
                OnArtificialMonitorLayoutChanged(EventArgs.Empty);
            };
            // The dialog becomes a child control drawn inside its monitor's rectangle.
            Controls.Add(dpiSettingsDialogList[monIndex]);
        }

        private void UpdateSplitState()
        {
            ArtificialMonitor artificialMonitor;
            // Find ArtificialMonitor containing the mouse location.
            // If no layout available - trace and rethrow the exception.
            try
            {
                // First throws when no monitor contains the point. Denormalize floors the origin
                // and rounds the size up, so neighbours can share a pixel column, and the earlier
                // monitor in the list then wins.
                artificialMonitor = artificialMonitors
                    .Where(mon => Denormalize(mon.LayoutRect).Contains(mouseLocation))
                    .First();
            }
            catch (Exception)
            {
                TraceError("No layout rectangle contains the mouse location - MouseLocation.X={0} MouseLocation.Y={1} ",
                    mouseLocation.X, mouseLocation.Y);
                foreach (ArtificialMonitor mon in artificialMonitors)
                {
                    TraceInformation("Monitor Layout Denormalized {0} Monitor Layout {1}",
                        Denormalize(mon.LayoutRect), mon.LayoutRect);
                }
                // The exception is traced with every rectangle and then rethrown to the mouse
                // handler.
                throw;
            }

            RectangleF mRect = artificialMonitor.LayoutRect;
            // Saved as the target for both a left-click split and a right-click primary change.
            splittedArtificialMonitor = artificialMonitor;

            // Allowed split positions as fractions of the whole control, not of the hovered
            // monitor.
            float[] snappingPoints = new float[] { 0f, 0.1f, 0.2f, 0.25f, 0.3f, 0.4f, 0.5f, 0.6f, 0.7f, 0.75f, 0.8f, 0.9f, 1f };
            splitSnapper = new SplitSnapper(snappingPoints);
            // The cursor is first turned into a fraction of the control: for example, x = 75 on a
            // 300 px width gives 0.25 before snapping.
            float lSplit = splitSnapper.Snap((float)mouseLocation.X / Width);
            float tSplit = splitSnapper.Snap((float)mouseLocation.Y / Height);

            if (splitOrientation.Equals(Orientation.Horizontal))
            {
                // Offset of the snapped line inside the monitor. A snapped position outside the
                // monitor gives a zero or negative part, which fails the test below.
                float y = tSplit - mRect.Top;
                ulLayoutRect = new RectangleF(mRect.Left, mRect.Top, mRect.Width, y);
                brLayoutRect = new RectangleF(mRect.Left, mRect.Top + y, mRect.Width, mRect.Height - y);
                // Both parts must be at least 0.2 of the control's height. Example: a full-height
                // monitor snapped at 0.1 gives min(0.1, 0.9) = 0.1, so no split, while 0.3 gives
                // min(0.3, 0.7) = 0.3, so the split is allowed. Rounding to two decimals lets
                // values like 0.19999 from float subtraction count as 0.2.
                canSplit = ((float)Math.Round((double)Math.Min(y, mRect.Height - y), 2) >= minMonitorFraction);
            }
            else
            {
                float x = lSplit - mRect.Left;
                ulLayoutRect = new RectangleF(mRect.Left, mRect.Top, x, mRect.Height);
                brLayoutRect = new RectangleF(mRect.Left + x, mRect.Top, mRect.Width - x, mRect.Height);
                canSplit = ((float)Math.Round((double)Math.Min(x, mRect.Width - x), 2) >= minMonitorFraction);
            }

            // The layout is capped at 8 monitors, so the preview is turned off once that many
            // exist.
            if (artificialMonitors.Count == 8)
            { 
                canSplit = false;
            }
        }

        /// <summary>
        /// The split monitor is removed and its two parts are appended at the end, in upper/left
        /// then lower/right order, each keeping the old DPI. Appending at the end is what lets
        /// callers take Count - 1 as the index of the new second part. The split monitor's DPI
        /// dialog moves along to its upper/left part, so dialog i stays on monitor i.
        /// </summary>
        private void Split()
        {
            ArtificialMonitor prevPrimaryMonitor = artificialMonitors[primaryMonitor];
            // The index is taken before removal, so it still names the split monitor's dialog.
            int splitIndex = artificialMonitors.IndexOf(splittedArtificialMonitor);
            artificialMonitors.Remove(splittedArtificialMonitor);
            artificialMonitors.Add(new ArtificialMonitor(ulLayoutRect, splittedArtificialMonitor.DPI));
            artificialMonitors.Add(new ArtificialMonitor(brLayoutRect, splittedArtificialMonitor.DPI));
            DpiSettingsDialog splitDialog = dpiSettingsDialogList[splitIndex];
            dpiSettingsDialogList.RemoveAt(splitIndex);
            dpiSettingsDialogList.Add(splitDialog);

            // Monitors are matched by top-left corner, which the upper/left part keeps.
            if (splittedArtificialMonitor.LayoutRect.Location == prevPrimaryMonitor.LayoutRect.Location)
            {
                // The upper/left part sits second from the end. Example: with 3 monitors and
                // primary 1 being split, one is removed and two are added, giving 4, so primary
                // becomes 2.
                primaryMonitor = artificialMonitors.Count - 2;
            }
            else
            {
                // The monitors after the removed one moved down by one, the primary among them.
                primaryMonitor = artificialMonitors.IndexOf(prevPrimaryMonitor);
            }
        }

        private bool ChangePrimaryMonitor()
        {
            // A result of -1 means the monitor last found under the cursor is no longer in the
            // list.
            int index = artificialMonitors.IndexOf(splittedArtificialMonitor);
            if (index == -1)
            {
                TraceInformation("Splitted artificial monitor not found.  Primary monitor not changed.");
                return false;
            }

            bool didChange;
            // Choosing the monitor that is already primary returns false, so no event is raised
            // and no repaint is made.
            if ((didChange = (index != primaryMonitor)))
            {
                TraceInformation
                    ("Changing primary monitor: [old: {0}, new: {1}]",
                    primaryMonitor, index);
                primaryMonitor = index;
                ChangePrimaryMonitorLabel();
            }
            else
            {
                TraceInformation
                    ("Primary monitor did not change: [index: {0}]",
                    primaryMonitor);
            }
            return didChange;
        }

        /// <summary>
        /// Returns a new array, so callers cannot reorder or resize the internal list.
        /// </summary>
        internal ArtificialMonitor[] ArtificialMonitors => artificialMonitors.ToArray();

        internal int PrimaryMonitor => primaryMonitor;

        /// <summary>
        /// True once the user has split, picked a primary or set a DPI. Clear resets it to false,
        /// and LoadLayout sets it from its argument.
        /// </summary>
        internal bool SetLayout => setLayout;

        /// <summary>
        /// Copies the array into a new list and moves the primary label. It does not rebuild the
        /// DPI dialogs, raise the event or repaint. primaryMonitor must index the new array, or
        /// ChangePrimaryMonitorLabel throws.
        /// </summary>
        internal void LoadLayout(ArtificialMonitor[] artificialMonitors, int primaryMonitor, bool setLayout)
        {
            this.artificialMonitors = artificialMonitors.ToList();
            this.primaryMonitor = primaryMonitor;
            this.setLayout = setLayout;
            ChangePrimaryMonitorLabel();
        }

        protected void DrawLayout(Graphics graphics)
        {
            // Inner edges grouped by key (orientation plus coordinate), so that collinear segments
            // from different monitors can be joined.
            Dictionary<SplitLineKey, HashSet<SplitLine>> splitLines = new Dictionary<SplitLineKey, HashSet<SplitLine>>();

            artificialMonitors.Select(mon => mon.LayoutRect).ToList().ForEach((rect) =>
            {
                AddRectToSplitLines(rect, splitLines);
            });

            using (Pen splitLinePen = new Pen(SystemColors.ControlText, 1 * _CustomScale))
            {
                foreach (var kvPair in splitLines)
                {
                    HashSet<SplitLine> lines = kvPair.Value;
                    SplitLineKey key = kvPair.Key;
                    // Each group is merged so that a line shared by several monitors is drawn
                    // once, with one percentage label.
                    List<SplitLine> mergedLines = MergeSplitLines(lines, key.Orientation);
                    foreach (SplitLine mergedLine in mergedLines)
                    {
                        DrawSplitLine(graphics, splitLinePen, mergedLine);
                    }
                }
            }
        }

        protected void DrawSplitLine(Graphics g, Pen pen, SplitLine splitLine)
        {
            PointF p1 = splitLine.Point1;
            PointF p2 = splitLine.Point2;

            PointF midPoint;
            // The label sits a fixed distance from the line's start: 0.1 of the width along a
            // horizontal line, or 0.16 of the height down a vertical one.
            if (splitLine.Key.Orientation.Equals(Orientation.Horizontal))
            {
                midPoint = new PointF(p1.X + 0.1f, p1.Y);
            }
            else
            {
                midPoint = new PointF(p1.X, p1.Y + 0.16f);
            }

            // Example: a key fraction of 0.25 is shown as "25%".
            string legend = $"{Math.Round(splitLine.Key.Fraction * 100)}%";
            using FontFamily fontFamily = new FontFamily("Consolas");
            using Font font = new Font(fontFamily, (8f * _CustomScale) / _InitialCustomScale);
            SizeF legendSize = g.MeasureString(legend, font);
            // The text size is turned into fractions of the control, so the label box can be
            // placed in the same coordinates as the line.
            float width = legendSize.Width / Width;
            float height = legendSize.Height / Height;
            const float margin = 0.005f;
            width += margin;
            height += margin;

            RectangleF legendRectF = new RectangleF(midPoint.X - width / 2, midPoint.Y - height / 2, width, height);
            Rectangle legendRect = Denormalize(legendRectF);

            Point p1Draw = Denormalize(p1);
            Point p2Draw = Denormalize(p2);
            // The line is broken at the label box: on a horizontal line it stops at the box's left
            // edge and resumes at its right edge. On a vertical line it uses the top and bottom
            // edges.
            PointF pMid1 = splitLine.Key.Orientation.Equals(Orientation.Horizontal) ? new PointF(legendRect.Left, p1Draw.Y) : new PointF(p1Draw.X, legendRect.Top);
            PointF pMid2 = splitLine.Key.Orientation.Equals(Orientation.Horizontal) ? new PointF(legendRect.Right, p2Draw.Y) : new PointF(p2Draw.X, legendRect.Bottom);

            g.DrawLine(pen, p1Draw, pMid1);
            g.DrawLine(pen, pMid2, p2Draw);

            using StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;

            using (SolidBrush brush = new SolidBrush(SystemColors.WindowText))
            {
                g.DrawString(legend, font, brush, legendRect, sf);
            }
        }

        /// <summary>
        /// Joins segments that lie on one line. It relies on Sort ordering them by start along that
        /// line, and on Point1 being the lower coordinate, as AddRectToSplitLines builds them.
        /// </summary>
        private List<SplitLine> MergeSplitLines(HashSet<SplitLine> splitLines, Orientation orientation)
        {
            int n = splitLines.Count();
            int i = 0;
            int j;

            var mergedLines = new List<SplitLine>();
            var sortedLines = splitLines.ToList();
            sortedLines.Sort();
            
            while (i < n)
            {
                PointF p1 = sortedLines[i].Point1;
                PointF p2 = sortedLines[i].Point2;

                j = i + 1;

                if (orientation == Orientation.Horizontal)
                {
                    // Touching or overlapping segments are joined. Example: (0,0.5)-(0.5,0.5) and
                    // (0.5,0.5)-(1,0.5) become (0,0.5)-(1,0.5). Segments ending at 0.3 and
                    // starting at 0.5 stay separate.
                    while (j < n && sortedLines[j].Point1.X <= p2.X)
                    {
                        // The end only moves forward, so a segment contained in the current one
                        // does not shorten it.
                        p2 = (sortedLines[j].Point2.X > p2.X) ? sortedLines[j].Point2 : p2;
                        ++j;
                    }
                }
                else if (orientation == Orientation.Vertical)
                {
                    while (j < n && sortedLines[j].Point1.Y <= p2.Y)
                    {
                        p2 = (sortedLines[j].Point2.Y > p2.Y) ? sortedLines[j].Point2 : p2;
                        ++j;
                    }
                }

                // Resumes after the last segment absorbed, so each segment appears in exactly one
                // merged line.
                i = j;

                mergedLines.Add(new SplitLine(p1, p2));
            }

            return mergedLines;
        }

        private void AddRectToSplitLines(RectangleF rect, Dictionary<SplitLineKey, HashSet<SplitLine>> splitLines)
        {
            // Rounding to three decimals makes float noise such as 0.30000001 and 0.3 produce the
            // same key and equal the border values 0 and 1.
            const int decimalPrecision = 3;
            float left = (float)Math.Round(rect.Left, decimalPrecision, MidpointRounding.AwayFromZero);
            float top = (float)Math.Round(rect.Top, decimalPrecision, MidpointRounding.AwayFromZero);
            float right = (float)Math.Round(rect.Right, decimalPrecision, MidpointRounding.AwayFromZero);
            float bottom = (float)Math.Round(rect.Bottom, decimalPrecision, MidpointRounding.AwayFromZero);

            // top split
            if (top != 0)
            {
                SplitLineKey topSplitLineKey = new SplitLineKey(Orientation.Horizontal, top);
                if (splitLines.ContainsKey(topSplitLineKey))
                {
                    splitLines[topSplitLineKey].Add(new SplitLine(new PointF(left, top), new PointF(right, top)));
                }
                else
                {
                    HashSet<SplitLine> topSplitLines = new HashSet<SplitLine>();
                    topSplitLines.Add(new SplitLine(new PointF(left, top), new PointF(right, top)));
                    splitLines.Add(topSplitLineKey, topSplitLines);
                }
            }

            // left split
            if (left != 0)
            {
                SplitLineKey leftSplitLineKey = new SplitLineKey(Orientation.Vertical, left);
                if (splitLines.ContainsKey(leftSplitLineKey))
                {
                    splitLines[leftSplitLineKey].Add(new SplitLine(new PointF(left, top), new PointF(left, bottom)));
                }
                else
                {
                    HashSet<SplitLine> leftSplitLines = new HashSet<SplitLine>();
                    leftSplitLines.Add(new SplitLine(new PointF(left, top), new PointF(left, bottom)));
                    splitLines.Add(leftSplitLineKey, leftSplitLines);
                }
            }

            // bottom split
            if (bottom != 1)
            {
                SplitLineKey bottomSplitLineKey = new SplitLineKey(Orientation.Horizontal, bottom);
                if (splitLines.ContainsKey(bottomSplitLineKey))
                {
                    splitLines[bottomSplitLineKey].Add(new SplitLine(new PointF(left, bottom), new PointF(right, bottom)));
                }
                else
                {
                    HashSet<SplitLine> bottomSplitLines = new HashSet<SplitLine>();
                    bottomSplitLines.Add(new SplitLine(new PointF(left, bottom), new PointF(right, bottom)));
                    splitLines.Add(bottomSplitLineKey, bottomSplitLines);
                }
            }

            // right split
            if (right != 1)
            {
                SplitLineKey rightSplitLineKey = new SplitLineKey(Orientation.Vertical, right);
                if (splitLines.ContainsKey(rightSplitLineKey))
                {
                    splitLines[rightSplitLineKey].Add(new SplitLine(new PointF(right, top), new PointF(right, bottom)));
                }
                else
                {
                    HashSet<SplitLine> rightSplitLines = new HashSet<SplitLine>();
                    rightSplitLines.Add(new SplitLine(new PointF(right, top), new PointF(right, bottom)));
                    splitLines.Add(rightSplitLineKey, rightSplitLines);
                }
            }
        }

        /// <summary>
        /// Maps fractions to pixels, rounding the origin down and the size up so the pixel
        /// rectangle covers the whole area. Example: on a 300 px width, X 0.25 gives 75 and width
        /// 0.333 gives 100.
        /// </summary>
        protected Rectangle Denormalize(RectangleF rectF)
        {
            int x = (int)Math.Floor(rectF.X * Width);
            int y = (int)Math.Floor(rectF.Y * Height);
            int w = (int)Math.Ceiling(rectF.Width * Width);
            int h = (int)Math.Ceiling(rectF.Height * Height);

            return new Rectangle(x, y, w, h);
        }

        /// <summary>
        /// Points round to the nearest pixel, with halves away from zero: for example, 0.5 on a 301
        /// px width gives 151.
        /// </summary>
        protected Point Denormalize(PointF pointF)
        {
            int x = (int)Math.Round(pointF.X * Width, MidpointRounding.AwayFromZero);
            int y = (int)Math.Round(pointF.Y * Height, MidpointRounding.AwayFromZero);
            return new Point(x, y);
        }

        private void ChangePrimaryMonitorLabel()
        {
            // Places the "Primary Monitor" label at a scaled offset from the primary monitor's
            // top-left pixel.
            Rectangle monRect = Denormalize(artificialMonitors[primaryMonitor].LayoutRect);
            int x = monRect.X;
            int y = monRect.Y;
            label_primaryMonitor.Location = new Point(x + _PrimaryMonitorLabel_LocationOffset.X, y + _PrimaryMonitorLabel_LocationOffset.Y);
        }

        /// <summary>
        /// scale is the current DPI divided by 96, and initialScale is the layout DPI divided by
        /// 96.
        /// </summary>
        internal void PerformCustomScale(float scale, float initialScale)
        {
            TraceInformation("Performing custom scaling: [Scale: {0}, InitialScale: {1}]", scale, initialScale);

            float scaleRatio = scale / initialScale;
            _CustomScale = scale;
            // Offsets are given at 96 DPI and rounded down after scaling: at scale 1.5 the dialog
            // offset is (16, 9) and the label offset is (21, 48).
            _DpiSettingsDialog_LocationOffset = new Point((int)Math.Floor(11 * scale), (int)Math.Floor(6 * scale));
            _PrimaryMonitorLabel_LocationOffset = new Point((int)Math.Floor(14 * scale), (int)Math.Floor(32 * scale));

            // The font grows by scale / initialScale. Example: scale 1.5 with initialScale 1.0
            // gives 13.5 pt.
            label_primaryMonitor.Font = new Font("Segoe UI", (9 * scaleRatio), FontStyle.Regular, GraphicsUnit.Point, 0);
            label_primaryMonitor.Margin = new Padding((int)Math.Floor(3 * scale), 0, (int)Math.Floor(3 * scale), 0);
            ChangePrimaryMonitorLabel();

            // Pairs dialog i with monitor i. The loop needs the monitor list to be at least as
            // long as the dialog list.
            for (int i = 0; i < dpiSettingsDialogList.Count; i++)
            {
                DpiSettingsDialog dpiDialog = dpiSettingsDialogList[i];
                ArtificialMonitor artificialMonitor = artificialMonitors[i];
                Rectangle drawRect = Denormalize(artificialMonitor.LayoutRect);
                dpiDialog.Location =
                    new Point(drawRect.X + _DpiSettingsDialog_LocationOffset.X, drawRect.Y + _DpiSettingsDialog_LocationOffset.Y);
                dpiDialog.PerformCustomScale(scale, initialScale);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            label_primaryMonitor = new Label();
            SuspendLayout();

            // 
            // label_primaryMonitor
            // 
            label_primaryMonitor.AutoSize = true;
            label_primaryMonitor.BackColor = Color.Transparent;
            label_primaryMonitor.Location = new System.Drawing.Point(14, 32);
            label_primaryMonitor.Name = "label_primaryMonitor";
            label_primaryMonitor.Size = new System.Drawing.Size(94, 15);
            label_primaryMonitor.TabIndex = 0;
            label_primaryMonitor.Text = "Primary Monitor";
            // 
            // DrawableArtificialMonitorLayoutView
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            BackColor = SystemColors.Control;
            Controls.Add(label_primaryMonitor);
            Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Name = "DrawableArtificialMonitorLayoutView";
            Size = new Size(300, 300);

            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        /// <summary>
        /// Container for designer components. Dispose disposes it when it is set.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// True while the hovered preview meets the size limit and fewer than 8 monitors exist. It
        /// gates both the dashed line and a left-click split.
        /// </summary>
        private bool canSplit;
        /// <summary>
        /// Last cursor position in client pixels, read by UpdateSplitState.
        /// </summary>
        private Point mouseLocation;
        /// <summary>
        /// Monitor last found under the cursor. It is the split target and the right-click primary
        /// candidate.
        /// </summary>
        private ArtificialMonitor splittedArtificialMonitor;
        /// <summary>
        /// Upper/left part of the preview, in control fractions.
        /// </summary>
        private RectangleF ulLayoutRect;
        /// <summary>
        /// Lower/right part of the preview, in control fractions.
        /// </summary>
        private RectangleF brLayoutRect;
        private Label label_primaryMonitor;
        /// <summary>
        /// Rebuilt on every UpdateSplitState call.
        /// </summary>
        private SplitSnapper splitSnapper;

        /// <summary>
        /// Smallest allowed part, as a fraction of the control's height or width.
        /// </summary>
        private readonly float minMonitorFraction = 0.2f;

        /// <summary>
        /// Defaults to Horizontal, the first Orientation value, so a new control previews
        /// top/bottom splits.
        /// </summary>
        private Orientation splitOrientation;
        /// <summary>
        /// Index of the primary monitor in artificialMonitors. Split, ChangePrimaryMonitor, Clear
        /// and LoadLayout keep it current.
        /// </summary>
        protected int primaryMonitor;
        protected bool setLayout;
        /// <summary>
        /// Monitors in fractions of the control. Split appends its parts at the end, and list order
        /// fixes which dialog belongs to which monitor.
        /// </summary>
        protected List<ArtificialMonitor> artificialMonitors = new List<ArtificialMonitor>();

        /// <remarks>scalable</remarks>
        private Point _DpiSettingsDialog_LocationOffset = new Point(11, 6);
        /// <remarks>scalable</remarks>
        private Point _PrimaryMonitorLabel_LocationOffset = new Point(14, 32);

        /// <summary>
        /// Runs parallel to artificialMonitors: entry i is the dialog for monitor i.
        /// </summary>
        private List<DpiSettingsDialog> dpiSettingsDialogList = new List<DpiSettingsDialog>();

        /// <summary>
        /// Current DPI divided by 96. Used for pen widths, dash lengths, offsets and the legend
        /// font.
        /// </summary>
        private float _CustomScale;
        /// <summary>
        /// Layout DPI divided by 96, used as the divisor for font sizes.
        /// </summary>
        private float _InitialCustomScale;
    }
}
