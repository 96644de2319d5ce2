using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obrotro.RedirectionManager;

namespace Obrotro.DesktopViewer.PrefUI;

/// <summary>What a USB insert notification offers to its owner.</summary>
public interface IUsbInsertNotification
{
    void Initialize(uint id, UsbManager usbMgr, IntPtr ptrAppReceiverInstance, bool isDesktopViewerProcess);

    bool ShowInsertNotification();

    string[] DeviceIDsDuringNotification();
}

/// <summary>
/// Lists newly inserted USB devices with a choice per device: checked devices are attached to the
/// session. Closing it without Connect attaches none.
/// </summary>
public class UsbInsertDialog : Form
{
    private readonly CheckedListBox _Devices = new() { Dock = DockStyle.Fill, CheckOnClick = true };
    private readonly Button _Connect = new() { Text = "Connect", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };

    public UsbInsertDialog()
    {
        Text = "New USB devices";
        ClientSize = new Size(360, 220);
        StartPosition = FormStartPosition.CenterScreen;
        Controls.Add(_Devices);
        Controls.Add(_Connect);
        AcceptButton = _Connect;
    }

    /// <summary>Asks which devices to attach; each device's Attach holds the answer.</summary>
    public UsbDevice[] ShowInsertDialog(UsbDevice[] devices, IntPtr parent)
    {
        _Devices.Items.Clear();
        foreach (UsbDevice device in devices)
        {
            _Devices.Items.Add(device.DisplayName, true);
        }
        bool connect = (parent == IntPtr.Zero ? ShowDialog() : ShowDialog(new WindowHandle(parent))) == DialogResult.OK;
        for (int i = 0; i < devices.Length; i++)
        {
            devices[i].Attach = connect && _Devices.GetItemChecked(i);
        }
        return devices.ToArray();
    }
}
