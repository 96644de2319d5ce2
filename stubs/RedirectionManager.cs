// Stand-in for the redirection manager library (Obrotro.RedirectionManager): the session's USB,
// webcam and input managers. The USB devices are this machine's as a device list file describes
// them: the file named by HKCU\SOFTWARE\Obrotro\RedirectionManager value DeviceListFile, one device
// a line as "id;name;category;flags" (flags: generic, gusb, optivc, deny, forbidden, incompatible,
// connected). Attaching and releasing are kept by the manager for the session.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Obrotro.Diagnostics.Tracing;

namespace Obrotro.RedirectionManager
{
    public static class TraceModuleInitializer
    {
        [TraceModule("IcaClient_RedirectionManager", "3E1B5C9A-6F0D-4B8E-9C47-2D1A8F6E5B30", "361B7154-D631-42C0-891E-F032201769FA")]
        public sealed class TraceModuleInstaller : Obrotro.Diagnostics.Tracing.TraceModuleInstaller
        {
        }
    }

    public enum ManagerCategory { USB, WEBCAM, INPUT }

    public enum UsbDeviceConnectionStatus { Unknown, NotConnected, Connected, Incompatible, Forbidden }

    public sealed class UsbDevice
    {
        public string DeviceId { get; internal set; }
        public string DisplayName { get; internal set; }
        public string ParentDisplayName { get; internal set; }
        public UsbDeviceConnectionStatus ConnectionStatus { get; internal set; }
        public bool GenericDevice { get; internal set; }
        public bool GUsbMode { get; internal set; }
        public bool OptiVCEnabled { get; internal set; }
        public bool DenyRule { get; internal set; }
        /// <summary>Whether an inserted device is to be attached to the session.</summary>
        public bool Attach { get; set; }
    }

    /// <summary>
    /// Hands out one set of managers per session; no USB manager while this machine describes no
    /// USB devices.
    /// </summary>
    public sealed class Controller
    {
        private readonly Dictionary<(uint, ManagerCategory), object> managers = new Dictionary<(uint, ManagerCategory), object>();

        public Controller(IntPtr parent, bool isDesktopViewer)
        {
            Parent = parent;
            IsDesktopViewer = isDesktopViewer;
        }

        public IntPtr Parent { get; }
        public bool IsDesktopViewer { get; }

        public object GetManager(uint sessionId, ManagerCategory category)
        {
            if (!managers.TryGetValue((sessionId, category), out object manager))
            {
                if (category == ManagerCategory.USB && !UsbManager.DevicesDescribed)
                {
                    return null;
                }
                manager = category == ManagerCategory.USB ? new UsbManager(Parent)
                    : category == ManagerCategory.WEBCAM ? new WCManager() : (object)new InputManager();
                managers.Add((sessionId, category), manager);
            }
            return manager;
        }
    }

    public sealed class UsbManager
    {
        private readonly Dictionary<string, UsbDevice> devices = new Dictionary<string, UsbDevice>();
        private readonly HashSet<string> announced = new HashSet<string>();
        private readonly HashSet<string> signalled = new HashSet<string>();
        private readonly System.Threading.Timer watch;
        private UsbDevice[] insertList = new UsbDevice[0];

        internal UsbManager(IntPtr parent)
        {
            Parent = parent;
            // Devices present when the session starts are not inserted ones.
            announced.UnionWith(ListDevices().Select(d => d.DeviceId));
            watch = new System.Threading.Timer(_ => Watch(), null, 1000, 1000);
        }

        /// <summary>Raised, on a worker thread, when devices are inserted.</summary>
        public event EventHandler DevicesInserted;

        public IntPtr Parent { get; }

        private static string DeviceListFile
        {
            get
            {
                using RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Obrotro\RedirectionManager");
                return key?.GetValue("DeviceListFile") as string;
            }
        }

        internal static bool DevicesDescribed => DeviceListFile != null && File.Exists(DeviceListFile);

        /// <summary>Active when this machine describes its USB devices.</summary>
        public bool IsActive() => DevicesDescribed;

        public UsbDevice[] ListDevices()
        {
            // The one lock of the list and of what has been announced, which Refresh changes.
            lock (announced)
            {
                Refresh();
                return devices.Values.ToArray();
            }
        }

        public bool AttachDevice(UsbDevice device) => Change(device, UsbDeviceConnectionStatus.Connected);

        public bool ReleaseDevice(UsbDevice device) => Change(device, UsbDeviceConnectionStatus.NotConnected);

        /// <summary>The devices inserted since the last call, as not yet attached.</summary>
        public UsbDevice[] GetInsertList()
        {
            lock (announced)
            {
                UsbDevice[] inserted = ListDevices().Where(d => !announced.Contains(d.DeviceId)).ToArray();
                announced.UnionWith(inserted.Select(d => d.DeviceId));
                return inserted;
            }
        }

        private void Watch()
        {
            lock (announced)
            {
                string[] inserted = ListDevices().Select(d => d.DeviceId).Where(id => !announced.Contains(id) && signalled.Add(id)).ToArray();
                if (inserted.Length == 0)
                {
                    return;
                }
            }
            DevicesInserted?.Invoke(this, EventArgs.Empty);
        }

        public void SetInsertList(UsbDevice[] list) => insertList = list ?? new UsbDevice[0];

        /// <summary>Attaches the inserted devices chosen for the session.</summary>
        public void SendInsertList()
        {
            foreach (UsbDevice device in insertList.Where(d => d.Attach))
            {
                AttachDevice(device);
            }
            TraceModule.TraceInformation("USB: insert list sent ({0} of {1} attached)", insertList.Count(d => d.Attach), insertList.Length);
        }

        private bool Change(UsbDevice device, UsbDeviceConnectionStatus status)
        {
            if (device.DenyRule || device.ConnectionStatus == UsbDeviceConnectionStatus.Forbidden || device.ConnectionStatus == UsbDeviceConnectionStatus.Incompatible)
            {
                TraceModule.TraceError("USB: device {0} ({1}) cannot change state", device.DeviceId, device.DisplayName);
                return false;
            }
            device.ConnectionStatus = status;
            TraceModule.TraceInformation("USB: device {0} ({1}) is {2}", device.DeviceId, device.DisplayName, status);
            return true;
        }

        /// <summary>Reads the device list; a missing file lists none.</summary>
        private void Refresh()
        {
            var present = new HashSet<string>();
            foreach (string line in IsActive() ? File.ReadAllLines(DeviceListFile) : new string[0])
            {
                string[] fields = line.Split(';');
                string id = fields[0].Trim();
                if (fields.Length < 3 || id.Length == 0)
                {
                    continue;
                }
                present.Add(id);
                if (devices.ContainsKey(id))
                {
                    continue;
                }
                var flags = new HashSet<string>((fields.Length > 3 ? fields[3] : "").Split(',').Select(f => f.Trim().ToLowerInvariant()));
                var device = new UsbDevice
                {
                    DeviceId = id,
                    DisplayName = fields[1].Trim(),
                    ParentDisplayName = fields[2].Trim().Length > 0 ? fields[2].Trim() : null,
                    GenericDevice = flags.Contains("generic"),
                    GUsbMode = flags.Contains("gusb"),
                    OptiVCEnabled = flags.Contains("optivc"),
                    DenyRule = flags.Contains("deny"),
                    ConnectionStatus = flags.Contains("forbidden") ? UsbDeviceConnectionStatus.Forbidden
                        : flags.Contains("incompatible") ? UsbDeviceConnectionStatus.Incompatible
                        : flags.Contains("connected") ? UsbDeviceConnectionStatus.Connected : UsbDeviceConnectionStatus.NotConnected,
                };
                devices.Add(id, device);
            }
            // A removed device is forgotten, so that it is announced again when it comes back.
            foreach (string gone in devices.Keys.Where(id => !present.Contains(id)).ToList())
            {
                devices.Remove(gone);
                announced.Remove(gone);
                signalled.Remove(gone);
            }
        }
    }

    /// <summary>The session's webcam redirection.</summary>
    public sealed class WCManager
    {
    }

    /// <summary>The session's input (microphone) redirection.</summary>
    public sealed class InputManager
    {
    }
}
