using System;
using System.Drawing;
using System.Windows.Forms;
using Obrotro.RedirectionManager;

namespace Obrotro.DesktopViewer.PrefUI;

/// <summary>
/// One device row of the Devices tab: its name and state, and a check box that connects it to the
/// session or releases it through the USB manager. A failure shows MessageBoxHelper's message.
/// </summary>
internal class DevicesItem : UserControl
{
    private readonly UsbManager _usbManager;
    private readonly CheckBox _connect = new() { AutoSize = true, Location = new Point(4, 6) };
    private readonly Label _state = new() { AutoSize = true, Location = new Point(420, 8) };

    public event EventHandler RemoveItem;

    public readonly UsbDevice usbDevice;

    public DevicesItem(UsbManager usbManager, UsbDevice device)
    {
        _usbManager = usbManager;
        usbDevice = device;
        Size = new Size(740, 32);
        _connect.Text = device.DisplayName;
        Controls.Add(_connect);
        Controls.Add(_state);
        ShowState();
        _connect.CheckedChanged += Connect_CheckedChanged;
    }

    private void ShowState()
    {
        _connect.Checked = usbDevice.ConnectionStatus == UsbDeviceConnectionStatus.Connected;
        _connect.Enabled = !usbDevice.DenyRule && usbDevice.ConnectionStatus != UsbDeviceConnectionStatus.Forbidden;
        _state.Text = usbDevice.ConnectionStatus.ToString();
    }

    private void Connect_CheckedChanged(object sender, EventArgs e)
    {
        bool connect = _connect.Checked;
        if (connect == (usbDevice.ConnectionStatus == UsbDeviceConnectionStatus.Connected))
        {
            return;
        }
        MessageBoxType failure = connect ? MessageBoxType.DeviceAttachFailure : MessageBoxType.DeviceReleaseFailure;
        while (!(connect ? _usbManager.AttachDevice(usbDevice) : _usbManager.ReleaseDevice(usbDevice)))
        {
            DialogResult answer = MessageBox.Show(this, MessageBoxHelper.GetText(failure, usbDevice.DisplayName),
                MessageBoxHelper.GetCaption(failure), MessageBoxHelper.GetButtons(failure), MessageBoxIcon.Warning);
            if (answer != DialogResult.Yes)
            {
                break;
            }
        }
        _connect.CheckedChanged -= Connect_CheckedChanged;
        ShowState();
        _connect.CheckedChanged += Connect_CheckedChanged;
        // A device the manager no longer lists has been unplugged: its row goes.
        if (Array.IndexOf(_usbManager.ListDevices(), usbDevice) < 0)
        {
            RemoveItem?.Invoke(this, EventArgs.Empty);
        }
    }

    public void PerformCustomScale(float scale, float initialScale)
    {
        Size = new Size((int)Math.Floor(740 * scale), (int)Math.Floor(32 * scale));
        _connect.Font = new Font(Font.FontFamily, 9f * scale / initialScale);
        _state.Location = new Point((int)Math.Floor(420 * scale), (int)Math.Floor(8 * scale));
    }
}
