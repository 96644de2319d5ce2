/*
 * Styles tool strip menus and context menus. ModernRenderer replaces the default submenu arrow and
 * check mark with thin, anti-aliased black strokes. ModernColorTable paints the item border and
 * selection white and draws the drop-down background and image margin in the system control color.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Obrotro.DesktopViewer
{
    //  Menu/ContextMenu Renderer
    internal class ModernRenderer : ToolStripProfessionalRenderer
    {
        public ModernRenderer() : base(new ModernColorTable())
        {
        }
        protected override void OnRenderArrow(ToolStripArrowRenderEventArgs e)
        {
            var g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            using (var pen = new Pen(Color.Black))
            {
                var rect = new Rectangle(e.ArrowRectangle.Location, e.ArrowRectangle.Size);
                // Shrinking by 3 horizontally and 6 vertically narrows the arrow; a 10x20 arrow
                // area, for example, becomes 4x8. The chevron runs from its top-left to the right
                // middle and back to its bottom-left.
                rect.Inflate(-3, -6);
                g.DrawLines(pen, new[]{
                        new Point(rect.Left, rect.Top),
                        new Point(rect.Right, rect.Top + rect.Height / 2),
                        new Point(rect.Left, rect.Top + rect.Height),
                    });
            }
        }
        protected override void OnRenderItemCheck(ToolStripItemImageRenderEventArgs e)
        {
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            using (var pen = new Pen(Color.Black))
            {
                var rect = new Rectangle(e.ImageRectangle.Location, e.ImageRectangle.Size);
                // For example, a 16x16 image area shrinks to 8x4. The tick runs from its left
                // middle down to the bottom at one third of the width, then up to the top-right
                // corner.
                rect.Inflate(-4, -6);
                e.Graphics.DrawLines(pen, new[]{
                        new Point(rect.Left, rect.Bottom - rect.Height / 2),
                        new Point(rect.Left + rect.Width / 3, rect.Bottom),
                        new Point(rect.Right, rect.Top),
                    });
            }
        }
    }
    internal class ModernColorTable : ProfessionalColorTable
    {
        public override Color MenuItemBorder
        {
            get { return Color.White; }
        }

        public override Color MenuItemSelected
        {
            get { return Color.White; }
        }

        public override Color ToolStripDropDownBackground
        {
            get { return SystemColors.Control; }
        }

        /// <summary>
        /// Begin, middle and end all use the same color, so the image margin is drawn flat rather
        /// than as a gradient.
        /// </summary>
        public override Color ImageMarginGradientBegin
        {
            get { return SystemColors.Control; }
        }

        public override Color ImageMarginGradientMiddle
        {
            get { return SystemColors.Control; }
        }

        public override Color ImageMarginGradientEnd
        {
            get { return SystemColors.Control; }
        }
    }
}
