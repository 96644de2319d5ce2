/*
 * Checks the viewer's settings storage and its helpers: typed values kept by DataStore in the
 * registry or a text file, global and per-desktop settings written under the viewer's registry
 * key, window sizing that keeps the session's aspect ratio, and reading a launch file's sections
 * and switches. xUnit builds a new instance for each test, so each test gets its own random
 * desktop name, and Dispose removes that name's subkey. Values the tests write to the shared
 * application key itself are deleted by the tests.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Obrotro.DesktopViewer;
using Obrotro.DesktopViewer.Native;
using Obrotro.DesktopViewer.Utilities;
using Xunit;

namespace CDViewer.Tests
{
    public class SettingsTests : IDisposable
    {
        private const string ApplicationKey = @"Software\Obrotro\XenDesktop\DesktopViewer";
        /// <summary>
        /// Eight hex digits of a new GUID keep each test's subkey apart from any other test's.
        /// </summary>
        private readonly string name = "Test " + Guid.NewGuid().ToString("N").Substring(0, 8);

        public void Dispose()
        {
            // The false argument makes this do nothing when the test never created the subkey.
            Registry.CurrentUser.DeleteSubKeyTree(ApplicationKey + "\\" + name, false);
        }

        [Fact]
        public void AStoreKeepsTypedValuesAndWritesOnlyWhenOpenedForWriting()
        {
            string file = Path.GetTempFileName();
            // Both passes run the same checks: first with no path, then with the temp file, whose
            // text is checked after the loop.
            foreach (string path in new[] { null, file })
            {
                // A store made with readOnlyAccess true accepts SetSetting and Commit here, while
                // the one made with false below throws on SetSetting; the test relies on both.
                DataStore writer = DataStore.Create(name, path, readOnlyAccess: true);
                writer.SetSetting("Count", 42);
                writer.SetSetting("On", true);
                writer.SetSetting("Bounds", new Rectangle(1, 2, 3, 4));
                // The equals sign inside the value checks that a value holding the file's
                // separator reads back whole.
                writer.SetSetting("Text", "a=b");
                writer.Commit();

                DataStore reader = DataStore.Create(name, path, false);
                Assert.Equal(42, reader.GetSetting("Count", typeof(int)));
                Assert.Equal(true, reader.GetSetting("On", typeof(bool)));
                Assert.Equal(new Rectangle(1, 2, 3, 4), reader.GetSetting("Bounds", typeof(Rectangle)));
                Assert.Equal("a=b", reader.GetSetting("Text"));
                // A stored value that cannot be read as the requested type gives null rather than
                // throwing, and so does a missing name.
                Assert.Null(reader.GetSetting("Text", typeof(int)));
                Assert.Null(reader.GetSetting("Missing", typeof(bool)));
                Assert.Throws<InvalidOperationException>(() => reader.SetSetting("Count", 1));
            }
            // The file form stores one name=value line per setting, so Count appears as the text
            // 42.
            Assert.Contains("Count=42", File.ReadAllLines(file));

            // Every global setting that is set is saved.
            new GlobalSettings { ExtendConnectScreenMS = 1234, PreventCgpWarnings = true };
            // This fresh instance must see both values, so the setters above save them without any
            // explicit save call.
            var saved = new GlobalSettings();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ApplicationKey, true))
            {
                // The values are removed from the shared application key before the asserts,
                // because Dispose only removes the per-test subkey; saved was built before the
                // deletion, so it already holds them.
                key.DeleteValue("ExtendConnectScreenMS", false);
                key.DeleteValue("PreventCgpWarnings", false);
            }
            Assert.Equal(1234, saved.ExtendConnectScreenMS);
            Assert.True(saved.PreventCgpWarnings);
        }

        [Fact]
        public void TheMonitorLayoutRoundTripsThroughTheRegistryTextAndFallsBackToOneMonitor()
        {
            // Makes sure the application key exists, so the OpenSubKey calls below do not return
            // null.
            Registry.CurrentUser.CreateSubKey(ApplicationKey).Close();
            var settings = new PerDesktopSettings(name);
            var set = new ArtificialMonitorLayout(new[]
            {
                new ArtificialMonitor(new RectangleF(0, 0, 0.5f, 1), 96),
                new ArtificialMonitor(new RectangleF(0.5f, 0, 0.5f, 1), 144),
            }, 1, true);
            settings.ArtificialMonitorLayout = set;
            // Before anything is committed, the getter hands back the very instance that was set.
            Assert.Same(set, settings.ArtificialMonitorLayout);
            // As the reads below show, Commit writes the layout to the application key itself, not
            // to the desktop's subkey.
            settings.Commit();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ApplicationKey, true))
            {
                // The table value holds the monitor count and then the primary index; the rest is
                // written as it stands.
                Assert.Equal("{2,1,junkdatatotrickbuginreceiver}", key.GetValue("MonitorTable"));
                // Each monitor is stored as percentages for left, top, right and bottom, given
                // twice, then its DPI: the rect (0.5, 0, 0.5, 1) gives left 50, top 0, right 0.5 +
                // 0.5 = 100 and bottom 0 + 1 = 100.
                Assert.Equal("{50,0,100,100}:{50,0,100,100}:{144}", key.GetValue("MonitorTable_Monitor[1]"));
            }

            // A new settings object reads the layout back from the registry and turns the
            // percentages into fractions again.
            ArtificialMonitorLayout layout = new PerDesktopSettings(name).ArtificialMonitorLayout;
            Assert.Equal(1, layout.PrimaryMonitor);
            Assert.Equal(new RectangleF(0.5f, 0, 0.5f, 1), layout.ArtificialMonitors[1].LayoutRect);
            Assert.Equal(144, layout.ArtificialMonitors[1].DPI);

            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ApplicationKey, true))
            {
                // The table now claims nine monitors, while entries for only two are stored.
                key.SetValue("MonitorTable", "{9,0,x}");
            }
            // With this table the getter falls back to the shared OneMonitor instance itself, not
            // a copy of it.
            Assert.Same(ArtificialMonitorLayout.OneMonitor, new PerDesktopSettings(name).ArtificialMonitorLayout);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ApplicationKey, true))
            {
                // Clears every MonitorTable value from the shared key, since Dispose does not
                // touch that key.
                foreach (string value in key.GetValueNames().Where(v => v.StartsWith("MonitorTable")))
                {
                    key.DeleteValue(value);
                }
            }
        }

        [Fact]
        public void SizingKeepsTheRatioWithinTheMinimumAndTheMonitorFromEachEdge()
        {
            // The forms are built on the shared STA thread, because the sizing works on live
            // Windows Forms objects.
            Ui.Run(() =>
            {
                using var outer = new System.Windows.Forms.Form { MinimumSize = new Size(220, 180), Size = new Size(420, 330) };
                using var inner = new System.Windows.Forms.Panel { Size = new Size(400, 300) };
                // The outer form is 20 wider and 30 taller than the inner panel, which gives the
                // border sizes used below; the 800 by 400 session sets a ratio of 2 to 1.
                var ratio = new MainWindowAspectRatio(outer, inner);
                var session = new Size(800, 400);
                Rectangle monitor = System.Windows.Forms.Screen.PrimaryScreen.Bounds;

                // Passes the edges and edge code to DoSizingWindow, which adjusts the rectangle in
                // place through ref, and returns the result.
                RECT Sized(int left, int top, int right, int bottom, int edge)
                {
                    var rect = new RECT { Left = left, Top = top, Right = right, Bottom = bottom };
                    ratio.DoSizingWindow(ref rect, edge, session);
                    return rect;
                }

                // Right edge below the minimum height: grows back to it, centred on the old middle.
                Assert.Equal((100, 160, 420, 340), Tuple(Sized(100, 100, 200, 400, 2)));
                // Bottom edge past the monitor: as wide as the monitor, height from the ratio (the
                // window's borders are 20 wide and 30 high).
                Assert.Equal((monitor.Left, monitor.Top, monitor.Right, monitor.Top + (monitor.Width - 20) / 2 + 30),
                    Tuple(Sized(monitor.Left, monitor.Top, monitor.Left + 420, monitor.Bottom + 100, 6)));
                // Dragging edge 1 keeps the width of 400: the inner width of 380 gives a height of
                // 190 + 30 = 220, centred on the old middle of 250, so the window spans 140 to
                // 360.
                Assert.Equal((500, 140, 900, 360), Tuple(Sized(500, 100, 900, 400, 1)));
                // Edge 4 also keeps the width of 400 and so a height of 220, but it holds the
                // bottom at 600 and moves the top to 380.
                Assert.Equal((100, 380, 500, 600), Tuple(Sized(100, 100, 500, 600, 4)));
                // An area on no monitor is taken as one at the origin.
                Assert.Equal(Rectangle.Empty, new MonitorInfo(new Rectangle(-50000, -50000, 10, 10)).Bounds);
            });
        }

        /// <summary>
        /// Turns a RECT into a tuple, so one Assert.Equal compares all four edges and prints them
        /// on failure.
        /// </summary>
        private static (int, int, int, int) Tuple(RECT r) => (r.Left, r.Top, r.Right, r.Bottom);

        [Fact]
        public void TheLaunchFileReadsSectionsInOrderAndItsSwitches()
        {
            // The comment line and the key before the first section belong to no section; the
            // section [second] differs from the lookups below only in case.
            var ini = new IniFile("; note\r\nloose=1\r\n[ApplicationServers]\r\nSecond=\r\nfirst=\r\n[second]\r\nA=On\r\nB=off\r\nC=2\r\nD=yes\r\nE=\r\n");
            // Section names match without regard to case, and keys come back in file order with
            // their own case.
            Assert.Equal(new[] { "Second", "first" }, ini.GetSectionKeys("applicationservers"));
            Assert.Empty(ini.GetSectionKeys("Missing"));
            // Key names also match without regard to case; On, 2 and yes read as true, while off,
            // an empty value and a missing key read as false.
            Assert.True(ini.GetBoolValue("Second", "a"));
            Assert.False(ini.GetBoolValue("Second", "B"));
            Assert.True(ini.GetBoolValue("Second", "C"));
            Assert.True(ini.GetBoolValue("Second", "D"));
            Assert.False(ini.GetBoolValue("Second", "E"));
            Assert.False(ini.GetBoolValue("Second", "Missing"));
            // loose sits before any section header, so it is not found in ApplicationServers.
            Assert.Null(ini.GetValue("ApplicationServers", "loose"));
        }
    }
}
