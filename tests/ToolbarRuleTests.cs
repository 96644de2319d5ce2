/*
 * Checks the rules of the toolbar's layout: how the saved MiniToolbarOffset maps to the tag's
 * pixel position within the window and back again, how button labels are fitted by shrinking the
 * font and then cutting the middle, and the easing curves of the slide. The window tests run on
 * the shared UI thread and remove their desktop subkey afterwards.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Obrotro.DesktopViewer;
using Xunit;

namespace CDViewer.Tests
{
    public class ToolbarRuleTests : IDisposable
    {
        private readonly string name = "Test " + Guid.NewGuid().ToString("N").Substring(0, 8);

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Obrotro\XenDesktop\DesktopViewer\" + name, false);
        }

        [Fact]
        public void TheTagOffsetScalesBothWaysWithinTheWindowAndIsClamped()
        {
            Ui.Run(() =>
            {
                MainWindow window = ToolbarTests.Open(name);
                CommonToolbar toolbar = window.Toolbar;
                Rectangle client = window.RectangleToScreen(window.ClientRectangle);
                // span is how far the tag's left edge can travel while its right edge stays inside
                // the client area.
                int span = client.Width - toolbar.gripBar.Width;

                // Stores an offset, lays the bar out again and reports where the tag ended up on
                // screen.
                int TagAt(int offset)
                {
                    window.perDesktopSettings.MiniToolbarOffset = offset;
                    toolbar.RepositionBar();
                    return toolbar.gripBar.Left;
                }

                // Past either end the tag is clamped, and the bar is pushed to keep the tag within it.
                Assert.Equal(client.X, TagAt(-5));
                // At the left clamp, the bar's left edge lines up with the tag's left edge.
                Assert.Equal(toolbar.gripBar.Left, toolbar.Left);
                // 70000 lies past the far end, so the tag clamps to the client's right edge minus
                // the tag's own width.
                Assert.Equal(client.X + span, TagAt(70000));
                Assert.Equal(toolbar.gripBar.Right, toolbar.Right);
                // In the middle the bar stays centred.
                Assert.Equal(client.X + (span + 1) / 2, TagAt(32768));
                // 32768 puts the tag at half the span, rounded up (a span of 301 gives 151), and
                // the bar's left edge then sits at the X that ToolbarCenteredPosition reports.
                Assert.Equal(toolbar.ToolbarCenteredPosition().X, toolbar.Left);

                // A saved tag comes back to the same pixel.
                toolbar.gripBar.Left = client.X + span / 3;
                // Calls the private drag-finished handler by reflection, as a finished drag would,
                // so that it stores the offset for the pixel just set.
                typeof(CommonToolbar).GetMethod("gripBar_MoveFinished", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(toolbar, new object[] { null, EventArgs.Empty });
                // Feeding that stored offset back gives the same pixel, a third of the way along.
                Assert.Equal(client.X + span / 3, TagAt(window.perDesktopSettings.MiniToolbarOffset.Value));
                // A point on no screen falls back to the primary screen.
                Assert.Equal(Screen.PrimaryScreen, toolbar.ScreenFromTopLeftPoint(new Point(-9000, -9000)));
                window.Close();
                // Close finishes through window messages, so messages are pumped until the window
                // is disposed.
                Ui.Pump(() => window.IsDisposed);
            });
        }

        [Fact]
        public void LabelsShrinkTheirFontThenTruncateInTheMiddle()
        {
            Ui.Run(() =>
            {
                using var button = new ToolbarButton(ButtonTypes.NormalButton, "Full-screen with a long label", "", null, null);
                float before = button.buttonLabel.Font.SizeInPoints;
                // The long label makes the font shrink by at least half a point, but not below 7.5
                // points.
                CommonToolbar.SelectSuitableFont(button);
                Assert.InRange(button.buttonLabel.Font.SizeInPoints, 7.5f, before - 0.5f);

                button.SetLabelText("Short");
                Assert.Equal("Short", button.buttonLabel.Text);
                // A label that is still too long keeps its start and its end, here "A " and the
                // final n of "button", with "..." between them.
                button.SetLabelText("A very long session name for one button");
                string label = button.buttonLabel.Text;
                Assert.Contains("...", label);
                Assert.StartsWith("A ", label);
                Assert.EndsWith("n", label);
            });
        }

        [Fact]
        public void TheSlideEasingStartsAndEndsAtRest()
        {
            // The easing is pinned at both ends; 0.5 maps to 0.5, so EaseInSqr is not a plain
            // square, which would give 0.25.
            Assert.Equal(0, VaryTimer.EaseInSqr(0));
            Assert.Equal(1, VaryTimer.EaseInSqr(1));
            Assert.Equal(0.5, VaryTimer.EaseInSqr(0.5));
            // EaseOutSqr runs the other way, from 1 at the start to 0 at the end.
            Assert.Equal(1, VaryTimer.EaseOutSqr(0));
            Assert.Equal(0, VaryTimer.EaseOutSqr(1));
        }
    }
}
