/*
 * Drives real viewer windows through their toolbars on the shared UI thread: the tag that slides
 * the bar down over the session and back up, hiding buttons through a registry option, what each
 * button does to the window and its session engine, and the per-session buttons shown in full
 * screen. Open builds a window from a launch file and waits until it is shown. Button, Click and
 * Raise find controls and call their protected handlers by reflection instead of sending real
 * input. Dispose removes the desktop subkeys and the Toolbar option key that the tests may create.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Obrotro.DesktopViewer;
using Xunit;

namespace CDViewer.Tests
{
    public class ToolbarTests : IDisposable
    {
        private const string ApplicationKey = @"Software\Obrotro\XenDesktop\DesktopViewer";
        private readonly string name = "Test " + Guid.NewGuid().ToString("N").Substring(0, 8);

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(ApplicationKey + "\\" + name, false);
            // The second window of the full-screen test uses the name with " 2" appended.
            Registry.CurrentUser.DeleteSubKeyTree(ApplicationKey + "\\" + name + " 2", false);
            Registry.CurrentUser.DeleteSubKeyTree(ApplicationKey + "\\Toolbar", false);
        }

        internal static MainWindow Open(string title)
        {
            // Other test classes reuse this to get a window whose session is shown and whose
            // toolbar is visible before they start.
            var window = new MainWindow(LaunchTests.LaunchFile("App", title));
            window.Show();
            Ui.Pump(() => window.SessionShown && window.Toolbar.Visible);
            return window;
        }

        /// <summary>
        /// Looks only among the direct ToolbarButton children of the toolbar's first control, and
        /// returns null when no label matches, which lets a test check that a button was never
        /// made.
        /// </summary>
        internal static ToolbarButton Button(MainWindow window, string label) =>
            window.Toolbar.Controls[0].Controls.OfType<ToolbarButton>().FirstOrDefault(b => b.buttonLabel.Text == label);

        /// <summary>A left click on a control, as the pointer gives it.</summary>
        internal static void Click(Control control) =>
            typeof(Control).GetMethod("OnMouseClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });

        /// <summary>
        /// Calls a protected handler of Control by name, so it only fits handlers that take a
        /// single EventArgs, such as OnMouseEnter and OnMouseLeave.
        /// </summary>
        internal static void Raise(Control control, string handler) =>
            typeof(Control).GetMethod(handler, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(control, new object[] { EventArgs.Empty });

        /// <summary>
        /// Closes every given window first, then pumps until all of them are disposed, because
        /// closing completes through queued messages.
        /// </summary>
        private static void Close(params MainWindow[] windows)
        {
            foreach (MainWindow window in windows)
            {
                window.Close();
            }
            Ui.Pump(() => windows.All(w => w.IsDisposed));
        }

        [Fact]
        public void TheTagSlidesTheBarDownUnderTheWindowTopAndBackUp()
        {
            Ui.Run(() =>
            {
                MainWindow window = Open(name);
                CommonToolbar toolbar = window.Toolbar;
                // Top is the screen Y of the window's client area, the edge the bar rests against.
                int Top() => window.PointToScreen(Point.Empty).Y;
                // Hidden above the session, then slid down to it and back.
                Ui.Pump(() => toolbar.Bottom == Top());
                // While the window is windowed, the tag's stored relative X is its distance from
                // the window's left edge.
                Assert.Equal(toolbar.gripBar.Left - window.Left, toolbar.gripBar.WindowedRelativeXToParent);

                // A click on the tag image starts the slide down; the pump waits for it to end at
                // the client top.
                Click(toolbar.gripBar.gripBarImage);
                Ui.Pump(() => toolbar.GripBarDown && toolbar.Top == Top());
                // Once the bar is down, the tag hangs straight below it.
                Assert.Equal(toolbar.Bottom, toolbar.gripBar.Top);
                // Pointer enter and leave are raised while the bar is down; the click that follows
                // must still slide the bar back up.
                Raise(toolbar, "OnMouseEnter");
                Raise(toolbar, "OnMouseLeave");

                Click(toolbar.gripBar.gripBarImage);
                Ui.Pump(() => !toolbar.GripBarDown && toolbar.Bottom == Top());
                Close(window);
            });
        }

        [Fact]
        public void TheFirstTagClickAfterLeavingFullScreenSlidesTheBarDown()
        {
            Ui.Run(() =>
            {
                MainWindow window = Open(name);
                CommonToolbar toolbar = window.Toolbar;
                int Top() => window.PointToScreen(Point.Empty).Y;
                // Waits half a second while pumping messages, so a slide already under way has
                // time to end.
                void SlideEnds()
                {
                    DateTime end = DateTime.Now.AddSeconds(0.5);
                    Ui.Pump(() => DateTime.Now > end);
                }
                Button(window, "Full-screen").OnButtonClick();
                SlideEnds();
                Click(toolbar.gripBar.gripBarImage);
                // In full screen the bar comes down to the window's own top rather than to the
                // client top.
                Ui.Pump(() => toolbar.GripBarDown && toolbar.Top == window.Top);

                // The pointer, left where the Window button was, lies over the sliding bar.
                Button(window, "Window").OnButtonClick();
                Raise(toolbar, "OnMouseEnter");
                SlideEnds();
                // After leaving full screen the bar is back up, with its bottom at the client top,
                // even though the pointer is over it.
                Assert.Equal(Top(), toolbar.Bottom);
                // This first tag click must slide the bar down.
                Click(toolbar.gripBar.gripBarImage);
                Ui.Pump(() => toolbar.GripBarDown && toolbar.Top == Top());
                Close(window);
            });
        }

        [Fact]
        public void ACustomerOptionSwitchedOffHidesItsButton()
        {
            // The option is written before the window is built, so the toolbar reads it when it is
            // created.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ApplicationKey + "\\Toolbar"))
            {
                // A DWord of 0 under the button's name turns that option off.
                key.SetValue("Disconnect", 0, RegistryValueKind.DWord);
            }
            Ui.Run(() =>
            {
                MainWindow window = Open(name);
                // The switched-off button is still made but hidden, while the Keyboard button is
                // not made at all.
                Assert.False(Button(window, "Disconnect").Visible);
                Assert.True(Button(window, "Preferences").Visible);
                Assert.Null(Button(window, "Keyboard"));
                Close(window);
            });
        }

        [Fact]
        public void EachButtonActsThroughTheWindow()
        {
            Ui.Run(() =>
            {
                MainWindow window = Open(name);
                int minimized = 0;
                // Counts MinimizedEvent, so the Home button can be seen to raise it exactly once.
                window.MinimizedEvent += (sender, e) => minimized++;

                Button(window, "Ctrl+Alt+Del").OnButtonClick();
                // The engine's LastInput shows the key combination the button sent.
                Assert.Equal("Ctrl+Alt+Del", window.Engine.LastInput);

                Button(window, "Shortcuts").OnButtonClick();
                ContextMenuStrip menu = window.Toolbar.ShortcutsMenu;
                // The menu opens through messages, so the pump waits for it; its second item sends
                // Alt+Tab.
                Ui.Pump(() => menu.Visible);
                menu.Items[1].PerformClick();
                Assert.Equal("Alt+Tab", window.Engine.LastInput);
                menu.Close();

                Button(window, "Full-screen").OnButtonClick();
                Assert.Equal(InternalWindowStates.Maximized, window.InternalWindowState);
                // Full screen shows the Window button, which returns the window to windowed mode.
                Assert.True(Button(window, "Window").Visible);
                Button(window, "Window").OnButtonClick();
                Assert.Equal(InternalWindowStates.Windowed, window.InternalWindowState);

                Button(window, "Home").OnButtonClick();
                // Home from windowed mode records the state the window was minimized from.
                Assert.Equal(InternalWindowStates.MinimizedFromWindowed, window.InternalWindowState);
                Assert.Equal(1, minimized);
                window.BringForward();

                Button(window, "Disconnect").OnButtonClick();
                // Disconnect closes the window by itself; no Close call is made here.
                Ui.Pump(() => window.IsDisposed);
            });
        }

        [Fact]
        public void FullScreenShowsAButtonPerSessionThatBringsItForward()
        {
            Ui.Run(() =>
            {
                MainWindow first = Open(name);
                MainWindow second = Open(name + " 2");
                // Only the first window is put in full screen; its toolbar then shows one button
                // per open session.
                first.InternalWindowState = InternalWindowStates.Maximized;
                var sessions = first.Toolbar.SessionButtons;
                Assert.Equal(2, sessions.Count);
                // The buttons' container is visible in full screen.
                Assert.True(sessions[0].Parent.Visible);

                second.InternalWindowState = InternalWindowStates.MinimizedFromWindowed;
                // sessions[1] stands for the second window; clicking it brings that minimized
                // window back to Windowed.
                sessions[1].OnButtonClick();
                Ui.Pump(() => second.InternalWindowState == InternalWindowStates.Windowed);

                Close(second);
                // Once the second session is closed, the first toolbar's list drops to one button.
                Assert.Single(first.Toolbar.SessionButtons);
                Close(first);
            });
        }
    }
}
