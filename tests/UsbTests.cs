/*
 * Checks the viewer's USB redirection features, driven by a device list file and a notification
 * file: the toolbar's device menu, the notice shown when devices are plugged in and the dialog it
 * can open, and the texts of the failure messages. The constructor writes the device list, then
 * points the redirection manager's registry value and an environment variable at the two temp
 * files. A notification is detected by text appearing in the notification file and is answered by
 * writing a sibling .answer file, which is what Answer does.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Obrotro.DesktopViewer;
using Obrotro.DesktopViewer.PrefUI;
using Obrotro.RedirectionManager;
using Xunit;

namespace CDViewer.Tests
{
    public class UsbTests : IDisposable
    {
        private readonly string name = "Test " + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly string devices = Path.GetTempFileName();
        private readonly string notifications = Path.GetTempFileName();

        public UsbTests()
        {
            // Each line holds four semicolon-separated fields: an id, the display name, a group
            // and a last field; the assertions below expect Camera, marked optivc, to be disabled
            // and Token, marked deny, not to be listed.
            File.WriteAllLines(devices, new[]
            {
                "1;Scanner;;generic", "2;Flash Drive;Storage;", "3;Camera;Cameras;optivc", "4;Printer;Cameras;", "5;Token;Security;deny",
            });
            using RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Obrotro\RedirectionManager");
            key.SetValue("DeviceListFile", devices);
            // The notification path is given through the process environment rather than the
            // registry.
            Environment.SetEnvironmentVariable("OBROTRO_NOTIFY_FILE", notifications);
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Obrotro\RedirectionManager", false);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Obrotro\XenDesktop\DesktopViewer\" + name, false);
        }

        /// <summary>
        /// Raises the ToolStrip's ItemClicked handling for one item by reflection, as a real click
        /// on that item would.
        /// </summary>
        private static void Click(ToolStrip menu, ToolStripItem item) =>
            typeof(ToolStrip).GetMethod("OnItemClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(menu, new object[] { new ToolStripItemClickedEventArgs(item) });

        /// <summary>
        /// Waits until a notification has been written, then answers it; the file must be emptied
        /// before each new notification is expected, or this returns at once.
        /// </summary>
        private static void Answer(string notifications, string answer)
        {
            Ui.Pump(() => File.ReadAllText(notifications).Length > 0);
            File.WriteAllText(notifications + ".answer", answer);
        }

        [Fact]
        public void TheDeviceMenuGroupsDevicesAndAttachesAndReleasesThem()
        {
            Ui.Run(() =>
            {
                MainWindow window = ToolbarTests.Open(name);
                ToolbarButton usb = ToolbarTests.Button(window, "Devices");
                Assert.True(usb.Visible);
                DeviceMenu menu = window.ShowDeviceMenu(usb);
                // Separators have no text and are left out; Scanner is listed on its own, while
                // Storage and Cameras appear as submenus.
                Assert.Equal(new[] { "Scanner", "Storage", "Cameras", "Manage devices..." },
                    menu.Items.Cast<ToolStripItem>().Where(i => i.Text != "").Select(i => i.Text));
                var cameras = (ToolStripMenuItem)menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Cameras");
                // Within Cameras, Printer comes before Camera, and Camera is shown disabled.
                Assert.Equal(new[] { "Printer", "Camera" }, cameras.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
                Assert.False(cameras.DropDownItems[1].Enabled);

                // Built again, the menu still handles a click once.
                menu.Initialize(window.Engine.SessionId, window.Usb);
                // One click attaches the scanner, which the status below must show as Connected.
                Click(menu, menu.Items[0]);
                UsbDevice scanner = window.Usb.ListDevices().Single(d => d.DisplayName == "Scanner");
                Assert.Equal(UsbDeviceConnectionStatus.Connected, scanner.ConnectionStatus);
                // Showing the menu again builds it afresh, now with the attached device checked;
                // the next click releases the device.
                menu = window.ShowDeviceMenu(usb);
                Assert.True(((ToolStripMenuItem)menu.Items[0]).Checked);
                Click(menu, menu.Items[0]);
                Assert.Equal(UsbDeviceConnectionStatus.NotConnected, scanner.ConnectionStatus);

                menu.Close();
                window.Close();
                Ui.Pump(() => window.IsDisposed);
            });
        }

        [Fact]
        public void AnInsertedDeviceIsOfferedAndTheAnswerGoesBackToTheManager()
        {
            Ui.Run(() =>
            {
                MainWindow window = ToolbarTests.Open(name);
                // Adding lines while the window is open reads as two devices being plugged in, so
                // one notification is raised for both.
                File.AppendAllLines(devices, new[] { "6;Headset;Audio;", "7;Mouse;;" });
                Answer(notifications, "dismiss");
                // While the notification is up, it reports the ids it offers; afterwards it
                // reports null.
                Assert.Equal(new[] { "6", "7" }, window.InsertNotification.DeviceIDsDuringNotification());
                Ui.Pump(() => window.InsertNotification.DeviceIDsDuringNotification() == null);
                // Dismissed devices are offered but not attached.
                Assert.All(window.Usb.ListDevices().Where(d => d.DeviceId == "6" || d.DeviceId == "7"), d => Assert.Equal(UsbDeviceConnectionStatus.NotConnected, d.ConnectionStatus));

                // Empties the notification file, so Answer waits for the next notification instead
                // of reading the old text.
                File.WriteAllText(notifications, "");
                File.AppendAllLines(devices, new[] { "8;Speaker;Audio;" });
                // Clicking the notification opens the insert dialog for device 8.
                Answer(notifications, "click");
                Ui.Pump(() => Application.OpenForms.OfType<UsbInsertDialog>().Any(d => d.Visible));
                UsbInsertDialog dialog = Application.OpenForms.OfType<UsbInsertDialog>().Single();
                // A device inserted while the dialog is open is kept for the next notification.
                var inserted = new ManualResetEventSlim();
                // Set when the manager reports device 9, which is added while the dialog is open.
                window.Usb.DevicesInserted += (sender, e) => inserted.Set();
                File.WriteAllText(notifications, "");
                File.AppendAllLines(devices, new[] { "9;Webcam;Cameras;" });
                // Waits for device 9 to be reported and half a second more, then accepts the
                // dialog through Invoke, which only runs while the UI thread keeps pumping below.
                System.Threading.Tasks.Task.Run(() =>
                {
                    inserted.Wait(10000);
                    Thread.Sleep(500);
                    dialog.Invoke((Action)(() => dialog.AcceptButton.PerformClick()));
                });
                // Accepting attaches device 8; a new notification then offers only device 9.
                Ui.Pump(() => window.Usb.ListDevices().Single(d => d.DeviceId == "8").ConnectionStatus == UsbDeviceConnectionStatus.Connected);
                Ui.Pump(() => window.InsertNotification.DeviceIDsDuringNotification()?.SequenceEqual(new[] { "9" }) == true);
                Answer(notifications, "dismiss");
                Ui.Pump(() => window.InsertNotification.DeviceIDsDuringNotification() == null);

                // Unplugged, it leaves the list; plugged in again, it is announced again.
                File.WriteAllText(notifications, "");
                // Rewrites the list without device 6, which reads as that device being unplugged.
                File.WriteAllLines(devices, File.ReadAllLines(devices).Where(line => !line.StartsWith("6;")));
                Ui.Pump(() => window.Usb.ListDevices().All(d => d.DeviceId != "6"));
                File.AppendAllLines(devices, new[] { "6;Headset;Audio;" });
                Answer(notifications, "dismiss");
                // The same id, plugged in again, is offered afresh.
                Assert.Equal(new[] { "6" }, window.InsertNotification.DeviceIDsDuringNotification());
                window.Close();
                Ui.Pump(() => window.IsDisposed);

                // Disposed as a component, a notification is counted off too.
                var count = typeof(UsbInsertNotfication).GetField("_instanceCount", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                object open = count.GetValue(null);
                ((System.ComponentModel.Component)new UsbInsertNotfication()).Dispose();
                // A notification made and then disposed through Component.Dispose leaves the
                // counter where it was.
                Assert.Equal(open, count.GetValue(null));
            });
        }

        [Fact]
        public void TheDeviceNotificationAndTheFailureMessages()
        {
            // This test runs on the test thread, not inside Ui.Run; Pump here only polls the flag
            // that the callback sets.
            bool? clicked = null;
            AppReceiver.OnNotificationClickedDelegate callback = (handle, click) => clicked = click;
            AppReceiver.ShowDeviceNotification(callback);
            Answer(notifications, "click");
            Ui.Pump(() => clicked.HasValue);
            Assert.True(clicked);
            // The notice's text is written to the notification file, beginning with this line.
            Assert.StartsWith("Desktop Viewer: New USB devices are available.", File.ReadAllText(notifications));
            // Keeps the callback delegate reachable until after it has been called.
            GC.KeepAlive(callback);

            Assert.Equal("Device not connected", MessageBoxHelper.GetCaption(MessageBoxType.DeviceAttachFailure));
            // The device name is put into the failure text.
            Assert.Equal("Token could not be connected to the session. Do you want to try again?", MessageBoxHelper.GetText(MessageBoxType.DeviceAttachFailure, "Token"));
            Assert.Equal(MessageBoxButtons.YesNo, MessageBoxHelper.GetButtons(MessageBoxType.DeviceAttachFailure));
            // An attach failure offers Yes and No to retry, while a release failure offers only
            // OK.
            Assert.Equal(MessageBoxButtons.OK, MessageBoxHelper.GetButtons(MessageBoxType.DeviceReleaseFailure));
        }
    }
}
