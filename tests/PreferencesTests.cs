/*
 * UI tests for the preferences dialog and its pages. Each test instance uses a random session name
 * and a temporary device list file, whose path it writes to the registry. Dispose deletes every
 * registry key and value the tests leave behind. WithPreferences opens the dialog from the
 * toolbar, runs checks from a timer tick while the dialog is shown and rethrows any failure
 * afterwards. The layout view's protected mouse handlers are called through reflection to split
 * monitors.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Obrotro.CCM.ClientLibrary;
using Obrotro.DesktopViewer;
using Obrotro.DesktopViewer.Native;
using Obrotro.DesktopViewer.PrefUI;
using Obrotro.Settings.Library;
using Xunit;

namespace CDViewer.Tests
{
    public class PreferencesTests : IDisposable
    {
        private const string ApplicationKey = @"Software\Obrotro\XenDesktop\DesktopViewer";
        /// <summary>
        /// The random suffix keeps each test instance's registry keys apart from those of other
        /// instances.
        /// </summary>
        private readonly string name = "Test " + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly string devices = Path.GetTempFileName();

        public PreferencesTests()
        {
            // Two device entries; the test expects the first (Flash Drive) to be offered and the
            // second (Card Reader) to be shown disabled.
            File.WriteAllLines(devices, new[] { "11;Flash Drive;Storage;optivc", "12;Card Reader;Security;deny" });
            using RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Obrotro\RedirectionManager");
            key.SetValue("DeviceListFile", devices);
            // Creates the application key so Dispose can open it for writing even when no test
            // saved anything there.
            Registry.CurrentUser.CreateSubKey(ApplicationKey).Close();
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Obrotro\RedirectionManager", false);
            Registry.CurrentUser.DeleteSubKeyTree(ApplicationKey + "\\" + name, false);
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Obrotro\CCM\Security\" + name, false);
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Obrotro\Settings\" + name, false);
            using RegistryKey application = Registry.CurrentUser.OpenSubKey(ApplicationKey, true);
            // The layout is saved as MonitorTable values directly under the application key, not
            // under the session name, so they are removed here by prefix.
            foreach (string value in application.GetValueNames().Where(v => v.StartsWith("MonitorTable")))
            {
                application.DeleteValue(value);
            }
        }

        /// <summary>
        /// Depth-first list of every control below parent, each control before its own children.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Control> Descendants(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));

        /// <summary>
        /// Searches every level by Name; when nothing matches, it throws with every descendant's
        /// name to show what the dialog holds, and two matches make SingleOrDefault throw.
        /// </summary>
        private static T Find<T>(Control parent, string control) where T : Control =>
            (T)(parent.Controls.Find(control, true).SingleOrDefault() ?? throw new Exception("no " + control + " among " + string.Join(",", Descendants(parent).Select(c => c.Name))));

        /// <summary>Opens the preferences from the toolbar and acts on them while they are shown.</summary>
        private static void WithPreferences(MainWindow window, Action<PreferencesDialog> act)
        {
            Exception error = null;
            // Started before the click so a tick can find the dialog once it is visible; a tick
            // returns while no dialog is shown.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                PreferencesDialog dialog = Application.OpenForms.OfType<PreferencesDialog>().FirstOrDefault(d => d.Visible);
                if (dialog == null)
                {
                    return;
                }
                // Stopped before act so act runs only once, even if act itself lets further ticks
                // fire.
                timer.Stop();
                try
                {
                    act(dialog);
                }
                catch (Exception ex)
                {
                    // Closing the dialog keeps a failed check from leaving it open; the error is
                    // kept and rethrown after the click.
                    error = ex;
                    dialog.Close();
                }
            };
            timer.Start();
            ToolbarTests.Button(window, "Preferences").OnButtonClick();
            timer.Dispose();
            if (error != null)
            {
                throw new Exception("In the preferences: " + error.Message, error);
            }
        }

        /// <summary>
        /// OnMouseMove and OnMouseDown are protected on Control, so they are called through
        /// reflection with a one-click MouseEventArgs at x, y.
        /// </summary>
        private static void Mouse(Control control, string handler, MouseButtons button, int x, int y) =>
            typeof(Control).GetMethod(handler, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(control, new object[] { new MouseEventArgs(button, 1, x, y, 0) });

        private static void Tab(PreferencesDialog dialog, string button) => Find<TabButton>(dialog, button).PerformClick();

        [Fact]
        public void EachTabChangesItsSettingAndTheDialogShowsItAgain()
        {
            Ui.Run(() =>
            {
                MainWindow window = ToolbarTests.Open(name);
                WithPreferences(window, dialog =>
                {
                    Assert.Same(window, dialog.Owner);
                    // The dialog's centre must lie within one pixel of the window's centre
                    // horizontally.
                    Assert.InRange(dialog.Left + dialog.Width / 2 - (window.Left + window.Width / 2), -1, 1);
                    Assert.Equal(new[] { "button_Devices", "button_FileAccess", "button_Connections", "button_Display", "button_MonitorLayout" },
                        Find<FlowLayoutPanel>(dialog, "flowLayoutPanel_TabButtons").Controls.Cast<Control>().Where(b => b.Visible).Select(b => b.Name));

                    CheckBox flash = Descendants(dialog).OfType<CheckBox>().First(c => c.Text == "Flash Drive");
                    Assert.False(Descendants(dialog).OfType<CheckBox>().First(c => c.Text == "Card Reader").Enabled);
                    flash.Checked = true;
                    // Once Flash Drive is checked, its row's labels must read as listed.
                    Assert.Equal(new[] { "Flash Drive", "This session", "Connected", "Optimized" }, flash.Parent.Controls.Cast<Control>().Select(c => c.Text));
                    Assert.Equal(new[] { "Card Reader", "This computer", "NotConnected", "Generic" },
                        Descendants(dialog).OfType<CheckBox>().First(c => c.Text == "Card Reader").Parent.Controls.Cast<Control>().Select(c => c.Text));
                    // The USB manager must agree that the first device is connected.
                    Assert.Equal(Obrotro.RedirectionManager.UsbDeviceConnectionStatus.Connected,
                        ((Obrotro.RedirectionManager.UsbManager)window.Redirection.GetManager(window.Engine.SessionId, Obrotro.RedirectionManager.ManagerCategory.USB)).ListDevices().First().ConnectionStatus);

                    Tab(dialog, "button_FileAccess");
                    Find<CtxRadioButton>(dialog, "buttonReadOnly").Checked = true;
                    Tab(dialog, "button_Connections");
                    Descendants(dialog).OfType<RadioButton>().First(r => r.Text == "Use my microphone and webcam").Checked = true;
                    Tab(dialog, "button_Display");
                    Find<RadioButton>(dialog, "radioButton_ScaleToFit").Checked = true;
                    Tab(dialog, "button_MonitorLayout");
                    var view = Find<DrawableArtificialMonitorLayoutView>(dialog, "drawableMonitorLayoutView");
                    // A move and then a left click at the middle, a third of the way down, split
                    // the single monitor into two.
                    Mouse(view, "OnMouseMove", MouseButtons.None, view.Width / 2, view.Height / 3);
                    Mouse(view, "OnMouseDown", MouseButtons.Left, view.Width / 2, view.Height / 3);
                    Assert.Equal(2, view.ArtificialMonitors.Length);
                    Button apply = Find<Button>(dialog, "button_Apply");
                    // Apply is enabled by the pending changes and disabled once they are saved.
                    Assert.True(apply.Enabled);
                    apply.PerformClick();
                    Assert.False(apply.Enabled);
                    Find<Button>(dialog, "button_OK").PerformClick();
                });

                CcmSdk.GetSecuritySettings(window.Engine.SessionId, CCMSecurityOption.FileAccess, out int files);
                // Only the low two bits are compared: read-only on the file tab must store 2, and
                // Use on the Connections tab must store 3 for audio.
                Assert.Equal(2, files & 3);
                CcmSdk.GetSecuritySettings(window.Engine.SessionId, CCMSecurityOption.AudioAccess, out int audio);
                Assert.Equal(3, audio & 3);
                // The display mode and the two-monitor layout must have taken effect in the
                // running session.
                Assert.Equal(DisplayMode.Fit, new DesktopSettings(window.Engine.SessionId).DisplayMode);
                Assert.Equal(2, window.Engine.Monitors.Length);
                using (RegistryKey application = Registry.CurrentUser.OpenSubKey(ApplicationKey))
                {
                    Assert.StartsWith("{2,0,", (string)application.GetValue("MonitorTable"));
                }

                // On the second opening, every page must show what the first one saved; a later
                // change followed by Cancel must not be stored, as the check after this block
                // shows.
                WithPreferences(window, dialog =>
                {
                    Tab(dialog, "button_FileAccess");
                    Assert.True(Find<CtxRadioButton>(dialog, "buttonReadOnly").Checked);
                    Tab(dialog, "button_Display");
                    Assert.True(Find<RadioButton>(dialog, "radioButton_ScaleToFit").Checked);
                    Tab(dialog, "button_MonitorLayout");
                    Assert.Equal(2, Find<DrawableArtificialMonitorLayoutView>(dialog, "drawableMonitorLayoutView").ArtificialMonitors.Length);
                    Tab(dialog, "button_Display");
                    Find<RadioButton>(dialog, "radioButton_ActualSize").Checked = true;
                    Find<Button>(dialog, "button_Cancel").PerformClick();
                });
                Assert.Equal(DisplayMode.Fit, new DesktopSettings(window.Engine.SessionId).DisplayMode);
                window.Close();
                // Pumps messages until the window is disposed, so the next window opens only after
                // this one is gone.
                Ui.Pump(() => window.IsDisposed);

                // The session takes the saved layout from its start.
                window = ToolbarTests.Open(name);
                Assert.Equal(2, window.Engine.Monitors.Length);
                window.Close();
                Ui.Pump(() => window.IsDisposed);
            });
        }

        [Fact]
        public void EachDpiAndThePrimaryStayWithTheirMonitorThroughSplits()
        {
            Ui.Run(() =>
            {
                // In a 300 x 300 view, the click at 150, 150 splits the area into an upper monitor
                // at top 0 and a lower one at top 0.5, which Monitor(top) later looks up.
                using var view = new DrawableArtificialMonitorLayoutView { Size = new System.Drawing.Size(300, 300) };
                view.LoadDPIDialogs();
                Mouse(view, "OnMouseMove", MouseButtons.None, 150, 150);
                Mouse(view, "OnMouseDown", MouseButtons.Left, 150, 150);
                DpiSettingsDialog[] dialogs = view.Controls.OfType<DpiSettingsDialog>().ToArray();
                ArtificialMonitor Monitor(float top) => view.ArtificialMonitors.Single(m => m.LayoutRect.Top == top);
                // dialogs[1] belongs to the lower monitor, so the dialogs follow monitor order.
                Assert.Equal(Monitor(0.5f).DPI, dialogs[1].DPI);

                // The upper monitor's dialog, reached after the pointer was over the lower one.
                Mouse(view, "OnMouseMove", MouseButtons.None, 150, 250);
                ((ComboBox)dialogs[0].Controls.Find("comboBox_Dpi", true).Single()).SelectedItem = "150";
                // Changing the upper monitor's dialog while the pointer is over the lower monitor
                // must still change only the upper monitor.
                Assert.Equal(150, Monitor(0).DPI);
                Assert.NotEqual(150, Monitor(0.5f).DPI);

                // The lower monitor made primary, then the upper one split.
                Mouse(view, "OnMouseDown", MouseButtons.Right, 150, 250);
                Mouse(view, "OnMouseMove", MouseButtons.None, 150, 75);
                Mouse(view, "OnMouseDown", MouseButtons.Left, 150, 75);
                Assert.Equal(3, view.ArtificialMonitors.Length);
                // Whatever index the split gives it, PrimaryMonitor must still point at the
                // monitor whose top is 0.5.
                Assert.Equal(0.5f, view.ArtificialMonitors[view.PrimaryMonitor].LayoutRect.Top);
            });
        }

        [Fact]
        public void SettingsThatFailToLoadLeaveTheDialogWithoutTabs()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ApplicationKey + "\\" + name))
            {
                // An unreadable DisplaySetting under the session's key makes loading fail, so no
                // tab button may be visible.
                key.SetValue("DisplaySetting", "UNKNOWN");
            }
            Ui.Run(() =>
            {
                using var dialog = new PreferencesDialog(0, name, null);
                dialog.Show();
                Assert.DoesNotContain(Find<FlowLayoutPanel>(dialog, "flowLayoutPanel_TabButtons").Controls.Cast<Control>(), b => b.Visible);
                dialog.Close();
            });
        }

        [Fact]
        public void SplitsSnapToTheNearestPointAndTheDisplayPageFallsBackToBestResolution()
        {
            var snapper = new SplitSnapper(new[] { 0f, 0.5f, 1f });
            // 0.25 lies exactly halfway between 0 and 0.5 and snaps to 0, so a tie goes to the
            // lower point; 0.26 is nearer to 0.5.
            Assert.Equal(0f, snapper.Snap(0.25f));
            Assert.Equal(0.5f, snapper.Snap(0.26f));
            Assert.Equal(1f, snapper.Snap(0.9f));
            Ui.Run(() =>
            {
                // The page must show WINDOWED as Best resolution and save it back as
                // AutomaticSize.
                var settings = new DesktopSettings(uint.MaxValue) { DisplayMode = DisplayMode.WINDOWED };
                using var page = new DisplayPage(settings);
                page.LoadSettings();
                Assert.True(Find<RadioButton>(page, "radioButton_BestResolution").Checked);
                page.SaveSettings();
                Assert.Equal(DisplayMode.AutomaticSize, settings.DisplayMode);
                // Removes the settings key for session id uint.MaxValue, since Dispose clears only
                // keys named after name.
                Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Obrotro\Settings\" + uint.MaxValue, false);
            });
        }
    }
}
