using System;
using System.Drawing;
using System.Windows.Forms;
using Obrotro.RedirectionManager;

namespace Obrotro.DesktopViewer.PrefUI;

/// <summary>
/// One device row of the Devices tab, under the page's four header columns: a check box with the
/// device's name that connects it to the session or releases it through the USB manager, where it
/// is connected, its state, and its channel. A failure shows MessageBoxHelper's message.
/// </summary>
internal class DevicesItem : UserControl
{
    private readonly UsbManager _usbManager;
    // The four columns of the page's header, at its base left edges and widths.
    private static readonly int[] _ColumnLefts = [3, 299, 439, 579];
    private static readonly int[] _ColumnWidths = [290, 134, 134, 152];
    private readonly GalretiaCheckBox _connect = new();
    private readonly Label _connectedTo = new() { TextAlign = ContentAlignment.MiddleLeft };
    private readonly Label _state = new() { TextAlign = ContentAlignment.MiddleLeft };
    private readonly Label _channel = new() { TextAlign = ContentAlignment.MiddleLeft };

    public event EventHandler RemoveItem;

    public readonly UsbDevice usbDevice;

    public DevicesItem(UsbManager usbManager, UsbDevice device)
    {
        _usbManager = usbManager;
        usbDevice = device;
        // No side margin, so the columns stand at the header's offsets.
        Margin = new Padding(0, 3, 0, 3);
        _connect.Text = device.DisplayName;
        // Generic or optimized by DeviceMenu's rule for its two passes.
        _channel.Text = device.GenericDevice || !device.OptiVCEnabled ? Properties.Resources.DevicesChannelGeneric : Properties.Resources.DevicesChannelOptimized;
        Controls.AddRange([_connect, _connectedTo, _state, _channel]);
        PerformCustomScale(1, 1);
        ShowState();
        _connect.CheckedChanged += Connect_CheckedChanged;
    }

    private void ShowState()
    {
        _connect.Checked = usbDevice.ConnectionStatus == UsbDeviceConnectionStatus.Connected;
        _connect.Enabled = !usbDevice.DenyRule && usbDevice.ConnectionStatus != UsbDeviceConnectionStatus.Forbidden;
        _state.Text = usbDevice.ConnectionStatus.ToString();
        _connectedTo.Text = _connect.Checked ? Properties.Resources.DevicesConnectedToSession : Properties.Resources.DevicesConnectedToThisComputer;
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
        Size = new Size((int)Math.Floor(734 * scale), (int)Math.Floor(32 * scale));
        Font = new Font(Font.FontFamily, 9f * scale / initialScale);
        _connect.PerformCustomScale(scale);
        Control[] columns = [_connect, _connectedTo, _state, _channel];
        for (int i = 0; i < columns.Length; i++)
        {
            columns[i].Bounds = new Rectangle((int)Math.Floor(_ColumnLefts[i] * scale), 0, (int)Math.Floor(_ColumnWidths[i] * scale), Height);
            columns[i].Font = Font;
        }
    }
}
