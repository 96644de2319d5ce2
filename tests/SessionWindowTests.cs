/*
 * Checks MainWindow's window states, its sizing rule, its saved placement, app protection and
 * thumbnails. Each test opens a window on a minimal launch file and pumps messages until the
 * session is shown. Each instance picks a random session name, which is the window title and the
 * name of its per-desktop settings. Dispose deletes the registry key named after it. CloseAndWait
 * pumps until the window is disposed, because later assertions read what the window saved.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Obrotro.DesktopViewer;
using Obrotro.DesktopViewer.Native;
using Xunit;

namespace CDViewer.Tests
{
    public class SessionWindowTests : IDisposable
    {
        private readonly string name = "Test " + Guid.NewGuid().ToString("N").Substring(0, 8);

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Obrotro\XenDesktop\DesktopViewer\" + name, false);
        }

        /// <summary>
        /// Extra lines join the application's section, because LaunchFile's text ends inside that
        /// section.
        /// </summary>
        private MainWindow Open(string extra = "")
        {
            var window = new MainWindow(LaunchTests.LaunchFile("App", name) + extra);
            window.Show();
            Ui.Pump(() => window.SessionShown);
            return window;
        }

        private static void CloseAndWait(MainWindow window)
        {
            window.Close();
            Ui.Pump(() => window.IsDisposed);
        }

        [Fact]
        public void FullScreenCoversTheMonitorAndWindowedComesBack()
        {
            Ui.Run(() =>
            {
                MainWindow window = Open();
                Rectangle windowed = window.Bounds;
                int minimized = 0;
                window.MinimizedEvent += (sender, e) => minimized++;

                // Maximized is expected to cover the primary screen, borderless and topmost, with
                // a region set. Pumping on TopMost waits for the change to take effect.
                window.InternalWindowState = InternalWindowStates.Maximized;
                Ui.Pump(() => window.TopMost);
                Assert.Equal(Screen.PrimaryScreen.Bounds, window.Bounds);
                Assert.Equal(FormBorderStyle.None, window.FormBorderStyle);
                Assert.NotNull(window.Region);
                Assert.Equal(Screen.PrimaryScreen.Bounds.Size, window.MonitorRectangles.Single().Size);

                window.InternalWindowState = InternalWindowStates.Windowed;
                Ui.Pump(() => !window.TopMost);
                // Returning to Windowed is expected to restore the exact bounds captured before
                // full screen.
                Assert.Equal(windowed, window.Bounds);
                Assert.Null(window.Region);
                // The WindowInnerTop edge is expected to start at the client area's top-left
                // corner in screen coordinates.
                Assert.Contains(window.GetEdges(), edge => edge.Name == "WindowInnerTop" && edge.Origin == window.PointToScreen(Point.Empty));

                window.InternalWindowState = InternalWindowStates.MinimizedFromWindowed;
                // No pumping happens before this check, so MinimizedEvent is expected to be raised
                // once, during the state change itself.
                Assert.Equal(1, minimized);
                CloseAndWait(window);
            });
        }

        [Fact]
        public void AFixedSizeSessionKeepsItsAspectRatioWhileSizing()
        {
            Ui.Run(() =>
            {
                MainWindow window = Open("DesiredHRES=800\r\nDesiredVRES=400\r\n");
                // The difference between the window size and the client size gives the frame's
                // total width and height.
                int horizontal = window.Width - window.ClientSize.Width;
                int vertical = window.Height - window.ClientSize.Height;
                var proposed = new RECT { Left = 100, Top = 100, Right = 700, Bottom = 700 };
                // 8 is WMSZ_BOTTOMRIGHT among the Windows WM_SIZING edge codes.
                window.OnSizing(ref proposed, 8); // the bottom right corner
                Assert.Equal(600, proposed.Width);
                // The width stays 600, and the client height follows the 800:400 ratio, rounded
                // up. For example, with horizontal 16 and vertical 39: (600 - 16 + 1) / 2 + 39 =
                // 292 + 39 = 331.
                Assert.Equal((600 - horizontal + 1) / 2 + vertical, proposed.Height);
                CloseAndWait(window);
            });
        }
    
        [Fact]
        public void TheWindowComesBackWhereItWasAndEachSessionKeepsItsOwn()
        {
            var bounds = new Rectangle(60, 70, 500, 400);
            Ui.Run(() =>
            {
                MainWindow window = Open();
                window.Bounds = bounds;
                CloseAndWait(window);
            });
            // Reads back what the first window saved when it closed: its bounds, its state and its
            // display mode.
            var saved = new PerDesktopSettings(name);
            Assert.Equal(bounds, saved.WindowedBounds);
            Assert.Equal(InternalWindowStates.Windowed, saved.InternalWindowState);
            Assert.Equal(DisplayMode.WINDOWED, saved.displayMode);
            // Another name yields null bounds rather than the last bounds saved.
            Assert.Null(new PerDesktopSettings(name + " other").WindowedBounds);
            Ui.Run(() =>
            {
                MainWindow window = Open();
                Assert.Equal(bounds, window.Bounds);
                // The engine's session size is expected to follow the restored client size.
                Ui.Pump(() => window.Engine.SessionSize == window.ClientSize, 5000);
                CloseAndWait(window);
            });
        }

        [Fact]
        public void ALaunchThatAsksForAppProtectionReachesTheProtectionLibrary()
        {
            string record = Path.GetTempFileName();
            // The variable names the file the protection library records into. The assert below
            // expects exactly one line there.
            Environment.SetEnvironmentVariable("OBROTRO_APPPROTECTION_FILE", record);
            Ui.Run(() =>
            {
                MainWindow window = Open("AppProtectionScreenCapture=On\r\n");
                // Pumps until something has been written, because the record is not guaranteed to
                // be there when the session is shown.
                Ui.Pump(() => File.ReadAllText(record).Length > 0);
                CloseAndWait(window);
            });
            Assert.Equal("app protection: screenshots blocked, snapshots blocked\n", File.ReadAllText(record));
        }

        [Fact]
        public void ResizingShowsTheSizingScreenAndThumbnailsReachTheManager()
        {
            Ui.Run(() =>
            {
                MainWindow window = Open();
                ThumbnailData update = null;
                // Keeps the data of the latest Update-state event and ignores events in any other
                // state.
                EventHandler<ThumbnailEventArgs> listener = (sender, e) => update = e.State == ThumbnailState.Update ? e.Data : update;
                MainWindow.Thumbnails.ThumbnailUpdateAvailable += listener;
                // The listener is removed right after this call, so the update is expected to be
                // raised before fetchThumbnail returns.
                window.fetchThumbnail();
                MainWindow.Thumbnails.ThumbnailUpdateAvailable -= listener;
                Assert.Same(window, update.SessionWindow);
                Assert.Equal(name, update.SessionName);
                Assert.NotNull(update.Bitmap);

                window.ClientSize = new Size(640, 480);
                // Resizing is expected to show the sizing screen first, then hide it once the
                // engine's session reaches the new client size.
                Ui.Pump(() => window.SizingScreenShown);
                Ui.Pump(() => !window.SizingScreenShown && window.Engine.SessionSize == new Size(640, 480), 5000);
                CloseAndWait(window);
            });
        }
    }
}
