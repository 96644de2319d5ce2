/*
 * Builds and runs a context menu that lists a session's USB devices and lets the user attach or
 * release them, with a trailing button that reports the session ID to registered callbacks.
 * Initialize must come first: it creates the auto-close timer once, then rebuilds every item from
 * the manager's device list. Devices without a category become top-level items, and the rest go
 * under one submenu per category. Clicks on top-level items and on submenu items go through
 * separate handlers that toggle connection state through the stored manager. A 4-second timer
 * closes the menu, and it is paused only while the pointer is over the menu or one of its
 * submenus.
 */
using Obrotro.Diagnostics.Tracing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Obrotro.DesktopViewer.PrefUI
{
    public class DeviceMenu : ContextMenuStrip
    {
        /// <summary>
        /// Signature shared by managed subscribers and native function pointers; the argument is
        /// the session ID stored by the last Initialize call.
        /// </summary>
        public delegate void Delegate_for_OnManageButtonClicked(uint sessionID);

        /// <summary>
        /// Set by each Initialize call and may be null, in which case the menu shows only the
        /// no-devices entry and clicks are logged instead of acted on.
        /// </summary>
        private RedirectionManager.UsbManager _usbManager;

        /// <summary>
        /// Public multicast delegate field: each registration adds to the chain, and every
        /// registered method is invoked with the session ID when the manage button is clicked.
        /// </summary>
        public Delegate_for_OnManageButtonClicked ManageButtonClicked;

        /// <summary>
        /// Created anew by each Initialize call that finds at least one device;
        /// DeviceMenu_ItemClicked compares the clicked item to it by reference.
        /// </summary>
        private ToolStripMenuItem _managebutton;

        /// <summary>
        /// Set to true when the manage button is clicked through ItemClicked; nothing in this class
        /// sets it back to false.
        /// </summary>
        public bool ProhibitApplicationClose = false;

        // Receiver session ID.
        private uint _sessionID;

        /// <summary>
        /// Created on the first Initialize call and owns the auto-close timer, so disposing it
        /// disposes the timer.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Exists only after the first Initialize call; it is started when items are built and
        /// whenever the pointer leaves, and stopped when the pointer enters or when it ticks.
        /// </summary>
        private Timer autoCloseTimer;

        /// <summary>
        /// Show Device Menu at the desired location.
        /// </summary>
        public void CtxShow(int x, int y)
        {
            // Items and the auto-close timer come from Initialize, so a menu shown without it has
            // no entries and never closes on its own.
            using (new TraceEntryExit(TraceModuleInstance.TraceVerbose))
            {
                TraceModuleInstance.TraceInformation("Location: ({0},{1})", x, y);
                // ContextMenuStrip.Show(int, int) takes screen coordinates.
                Show(x, y);
            }
        }

        /// <summary>
        /// Lets unmanaged code subscribe by passing a native callback, which is wrapped in a
        /// delegate of the manage-button type.
        /// </summary>
        public void RegisterEventHandler(IntPtr ptrFunction)
        {
            var delType = typeof(Delegate_for_OnManageButtonClicked);
            // The wrapper is kept in the ManageButtonClicked chain, so it stays reachable for as
            // long as the menu holds the chain.
            var del = Marshal.GetDelegateForFunctionPointer(ptrFunction, delType);
   
            RegisterEventHandler(del);
        }

        /// <summary>
        /// A delegate of any other type makes the cast throw InvalidCastException, and nothing is
        /// added to the chain.
        /// </summary>
        public void RegisterEventHandler(Delegate method)
        {
            this.ManageButtonClicked += (Delegate_for_OnManageButtonClicked)method;
        }

        private void managebutton_Click(object sender, EventArgs e)
        {
            using (new TraceEntryExit(TraceModuleInstance.TraceVerbose))
            {
                // The field is null until a method has been registered, so a click with no
                // subscribers does nothing.
                if (ManageButtonClicked != null)
                {
                    ManageButtonClicked(_sessionID);
                }
            }
        }

        /// <summary>
        /// Initializes the usb devices.
        /// </summary>
        public void Initialize(uint id, RedirectionManager.UsbManager usbMgr)
        {
            // Can be called more than once; each call replaces the manager and session ID and
            // rebuilds the items from the start.
            TraceModuleInstance.TraceInformation("Initializing devices for session = {0}", id);

            // This creates the auto-close timer, so it must run before autoCloseTimer.Start at the
            // end of this method. A menu initialized again keeps its timer and handlers.
            if (this.components == null)
            {
                this.InitializeComponent();
            }

            _usbManager = usbMgr;
            _sessionID = id;
            // Becomes false only when at least one device item is created in the generic or
            // optimized pass.
            bool noDevice = true;

            Items.Clear();

            if (_usbManager == null)
            {
                TraceModuleInstance.TraceInformation("USB manager does not exist.");
            }
            else
            {
                // The result may be null, which the code treats the same as an empty list.
                var devices = _usbManager.ListDevices();

                Dictionary<string, List<ToolStripItem>> categories = new Dictionary<string, List<ToolStripItem>>();
                ArrayList nodeArray = new ArrayList();

                // Collect all the names of the categories.
                if (devices != null)
                {
                    // First pass: gathers the distinct category names in order of first
                    // appearance, so submenus are later added in that order, and creates an empty
                    // list for each one.
                    foreach (var device in devices)
                    {
                        var deviceCategory = device.ParentDisplayName;
                        if (deviceCategory == null)
                        {
                            continue;
                        }
                        bool alreadyExist = false;

                        // check if the category already exist.
                        foreach (var entry in nodeArray)
                        {
                            // The comparison is ordinal and case-sensitive, so "Cameras" and
                            // "cameras" become two separate submenus.
                            if (String.Equals((string)entry, deviceCategory, StringComparison.Ordinal))
                            {
                                alreadyExist = true;
                            }
                        }

                        // if it does not already exist, add the category to the category List.
                        if (!alreadyExist)
                        {
                            nodeArray.Add(deviceCategory);
                            categories[deviceCategory] = new List<ToolStripItem>();
                        }

                    }
                }

                // An empty array takes the else branch just as null does.
                if (devices != null && devices.Length > 0)
                {
                    TraceModuleInstance.TraceInformation("Initializing {0} device(s).", devices.Length);

                    #region initialize menu - generic feature

                    TraceModuleInstance.TraceInformation("Checking for generic devices.");
                    foreach (var device in devices)
                    {
                        if (device.DenyRule)
                        {
                            continue;
                        }
                        // This is the same as GenericDevice or not OptiVCEnabled, the exact
                        // complement of the optimized pass's filter, so no device is added by both
                        // passes. For example, GenericDevice=false with OptiVCEnabled=true is
                        // skipped here and handled below.
                        if (device.GenericDevice || (!device.GenericDevice && !device.OptiVCEnabled))
                        {
                            TraceModuleInstance.TraceInformation("D{0} is treated as Generic.", device.DeviceId);
                            var item = new ToolStripMenuItem { Text = device.DisplayName, Tag = device, AutoSize = true };

                            // Unknown, Incompatible and Forbidden devices show disabled and
                            // unchecked, Connected ones checked, and NotConnected ones unchecked
                            // but clickable. Any other status keeps the item defaults of enabled
                            // and unchecked.
                            switch (device.ConnectionStatus)
                            {
                                case RedirectionManager.UsbDeviceConnectionStatus.Unknown:
                                case RedirectionManager.UsbDeviceConnectionStatus.Incompatible:
                                case RedirectionManager.UsbDeviceConnectionStatus.Forbidden:
                                    item.Enabled = false;
                                    item.Checked = false;
                                    break;
                                case RedirectionManager.UsbDeviceConnectionStatus.Connected:
                                    item.Enabled = true;
                                    item.Checked = true;
                                    break;
                                case RedirectionManager.UsbDeviceConnectionStatus.NotConnected:
                                    item.Enabled = true;
                                    item.Checked = false;
                                    break;
                            }
                            // Uncategorized devices go straight to the top level, so they come
                            // before every category submenu.
                            if (device.ParentDisplayName == null)
                            {
                                Items.Add(item);
                            }
                            else
                            {
                                string deviceCategory = device.ParentDisplayName;
                                // The key is always present, because the first pass added every
                                // non-null ParentDisplayName.
                                if (categories[deviceCategory] != null)
                                {
                                    categories[deviceCategory].Add(item);
                                }
                            }
                            noDevice = false;
                        }
                    }

                    #endregion

                    #region initialize menu - optimized feature
                    TraceModuleInstance.TraceInformation("Checking for optimized devices.");
                    foreach (var device in devices)
                    {
                        // Unlike the generic pass, this filter does not skip devices with DenyRule
                        // unless GUsbMode is set.
                        if (device.GenericDevice || !device.OptiVCEnabled)
                        {
                            continue;
                        }
                        // Devices without GUsbMode always show. With GUsbMode set, a device shows
                        // only if it is Connected and not denied, so a GUsbMode device that is
                        // NotConnected is left out entirely.
                        if (!device.GUsbMode ||
                            (device.GUsbMode && device.ConnectionStatus == RedirectionManager.UsbDeviceConnectionStatus.Connected && !device.DenyRule))
                        {
                            TraceModuleInstance.TraceInformation("D{0} is treated as Optimized.", device.DeviceId);
                            var item = new ToolStripMenuItem
                                {
                                    Text = device.DisplayName,
                                    Tag = device,
                                    AutoSize = true,
                                    Checked = true,
                                    Enabled = false //needed since we want the menu to be there always on Software VC mode.
                                };
                            if (device.ParentDisplayName == null)
                            {
                                Items.Add(item);
                            }
                            else
                            {
                                string deviceCategory = device.ParentDisplayName;
                                if (categories[deviceCategory] != null)
                                {
                                    categories[deviceCategory].Add(item);
                                }
                            }
                            noDevice = false;
                        }
                    }
                    #endregion
                }
                else
                {
                    noDevice = true;
                    TraceModuleInstance.TraceInformation("No devices listed.");
                }

                // Print out the categories available and the corresponding devices under the category.
                foreach (string category in nodeArray)
                {
                    // Submenus are added after all uncategorized items, in order of first
                    // appearance.
                    var categoryNode = new ToolStripMenuItem { AutoSize = true, Text = category };
                    // The lookup cannot fail, because every name in nodeArray got a list when it
                    // was added.
                    var nodes = categories[category].ToArray();
                    // A category whose devices were all skipped gets no header.
                    if (nodes.Length == 0)
                    {
                        continue;
                    }
                    // Clicks inside a submenu do not raise the top-level ItemClicked event, so
                    // each submenu gets its own handler.
                    categoryNode.DropDownItemClicked += new ToolStripItemClickedEventHandler(DeviceMenu_DropDownItemClicked);
                    // The pointer inside a submenu keeps the whole menu open, as over the menu itself.
                    categoryNode.DropDown.MouseEnter += new System.EventHandler(DeviceMenu_MouseEnter);
                    categoryNode.DropDown.MouseLeave += new System.EventHandler(DeviceMenu_MouseLeave);
                    categoryNode.DropDownItems.AddRange(nodes);    
                    Items.Add(categoryNode);
                }
            }

            // True when the manager is null, the list is null or empty, or every device was
            // filtered out by both passes.
            if (noDevice)
            {
                // No category received an item, so no header was added above either.
                Items.Clear();
                var item = new ToolStripMenuItem
                            {
                                AutoSize = true,
                                Enabled = false,
                                Text = Obrotro.DesktopViewer.PrefUI.Properties.Resources.UsbNoDevices
                            };
                Items.Add(item);
            }
            else
            {
                // The manage button is always the last item, after uncategorized devices and
                // category submenus.
                this._managebutton = new ToolStripMenuItem
                {
                    AutoSize = true,
                    CheckOnClick = false,
                    Text = Obrotro.DesktopViewer.PrefUI.Properties.Resources.ManageDeviceButtonText
                };
                this._managebutton.Click += new System.EventHandler(managebutton_Click);
                Items.Add(this._managebutton);
            }

            // Starts even when only the no-devices entry is shown, so that menu also closes after
            // 4 seconds unless the pointer is over it.
            autoCloseTimer.Start();
        }

        /// <summary>
        /// Performs custom scaling of the windows form, in case the Desktop is of scaling factor does not exactly match
        /// with any of the smooth scaling values (i.e 100%, 125%, 150%, 200%, etc.).
        /// </summary>
        public void PerformCustomScale()
        {
            // The cast holds because Initialize adds only ToolStripMenuItem objects at the top
            // level; submenu items keep their own font.
            foreach (ToolStripMenuItem menuItem in Items)
            {
                menuItem.Font = new Font("Segoe UI", 10f, FontStyle.Regular, GraphicsUnit.Point, 0);
            }
        }

        /// <summary>
        /// One-shot: the timer is stopped before closing and runs again only after Initialize or a
        /// MouseLeave.
        /// </summary>
        void autoCloseTimer_Tick(object sender, EventArgs e)
        {
            autoCloseTimer.Stop();
            if (Visible)
            {
                TraceModuleInstance.TraceInformation("Closing device menu.");
                // Close fires no MouseLeave to restart the timer, so the next showing depends on
                // Initialize starting it again.
                Close();
            }
        }

        /// <summary>
        /// Handles submenu items only. A Connected device is released and any other status leads to
        /// an attach attempt, using the status read when the menu was built.
        /// </summary>
        private void DeviceMenu_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            using (new TraceEntryExit(TraceModuleInstance.TraceVerbose))
            {
                try
                {
                    // if the device is already connected, we need to disconnect it.
                    var usbDevice = e.ClickedItem?.Tag as RedirectionManager.UsbDevice;

                    // A null manager or an item without a device tag is only logged.
                    if (usbDevice != null && _usbManager != null)
                    {
                        if (usbDevice.ConnectionStatus == RedirectionManager.UsbDeviceConnectionStatus.Connected)
                        {
                            TraceModuleInstance.TraceError("D{0} was clicked, release it.", usbDevice.DeviceId);
                            _usbManager.ReleaseDevice(usbDevice);
                        }
                        else
                        {
                            TraceModuleInstance.TraceError("D{0} was clicked, connect it.", usbDevice.DeviceId);
                            _usbManager.AttachDevice(usbDevice);
                        }
                    }
                    else
                    {
                        TraceModuleInstance.TraceError("Could not process the request.");
                    }
                }
                catch (Exception exception)
                {
                    // As for the top-level items, a failure is logged and not thrown into the
                    // message loop.
                    TraceModuleInstance.TraceError("Exception: {0}", exception.Message);
                }
            }
        }

        /// <summary>
        /// Wired to the menu and to each submenu, so moving between them pauses the countdown.
        /// </summary>
        private void DeviceMenu_MouseEnter(object sender, EventArgs e)
        {
            autoCloseTimer.Stop();
        }

        /// <summary>
        /// Leaving the menu for a submenu fires this before that submenu's MouseEnter stops the
        /// timer again.
        /// </summary>
        private void DeviceMenu_MouseLeave(object sender, EventArgs e)
        {
            autoCloseTimer.Start();
        }

        /// <summary>
        /// Process the selected usb device.
        /// </summary>
        private void DeviceMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Handles top-level clicks: the manage button, uncategorized devices, and category
            // headers, which carry no device tag and so reach the log branch.
            using (new TraceEntryExit(TraceModuleInstance.TraceVerbose))
            {
                try
                {
                    // Check if Clicked item is "Manage" Button?
                    if (e.ClickedItem == _managebutton)
                    {
                        // The session callbacks themselves are invoked separately by
                        // managebutton_Click.
                        this.ProhibitApplicationClose = true;
                    }
                    else
                    {// or any other USB device?
                        // if the device is already connected, we need to disconnect it.
                        var usbDevice = e.ClickedItem.Tag as RedirectionManager.UsbDevice;
                        // The status tested is the one stored on the device when the menu was
                        // built, not a fresh query.
                        if (usbDevice != null && _usbManager != null)
                        {
                            if (usbDevice.ConnectionStatus == RedirectionManager.UsbDeviceConnectionStatus.Connected)
                            {
                                TraceModuleInstance.TraceError("D{0} was clicked, release it.", usbDevice.DeviceId);
                                _usbManager.ReleaseDevice(usbDevice);
                            }
                            else
                            {
                                TraceModuleInstance.TraceError("D{0} was clicked, connect it.", usbDevice.DeviceId);
                                _usbManager.AttachDevice(usbDevice);
                            }
                        }
                        else
                        {
                            TraceModuleInstance.TraceError("Could not process the request.");
                        }
                    }
                }
                catch (Exception exception)
                {
                    TraceModuleInstance.TraceError("Exception: {0}", exception.Message);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposing the container also disposes the auto-close timer it owns; the components
            // are null only if Initialize was never called.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Called once, guarded by the components null check in Initialize. It sets a 4000 ms timer
        /// interval, uses a transparent background only outside high-contrast mode, and wires the
        /// menu's own enter, leave and click handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.autoCloseTimer = new Timer(this.components);
            this.SuspendLayout();
            this.autoCloseTimer.Interval = 4000;
            this.autoCloseTimer.Tick += new System.EventHandler(autoCloseTimer_Tick);
            if (!SystemInformation.HighContrast)
            {
                this.BackColor = Color.Transparent;
            }
            this.MouseEnter += new System.EventHandler(DeviceMenu_MouseEnter);
            this.ItemClicked += new ToolStripItemClickedEventHandler(DeviceMenu_ItemClicked);
            this.MouseLeave += new System.EventHandler(DeviceMenu_MouseLeave);
            this.ResumeLayout(false);
        }
    }
}
