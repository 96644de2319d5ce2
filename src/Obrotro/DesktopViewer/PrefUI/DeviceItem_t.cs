namespace Obrotro.DesktopViewer.PrefUI
{
    using Obrotro.RedirectionManager;

    /// <summary>
    /// List view item showing the display name of the USB device held in its tag
    /// </summary>
    internal class DeviceItem_t : System.Windows.Forms.ListViewItem
    {
        public DeviceItem_t(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Shows the tagged device's DisplayName, and falls back to the base text when the Tag is
        /// unset or is not a UsbDevice.
        /// </summary>
        public override string ToString()
        {
            UsbDevice device = Tag as UsbDevice;
            if (device != null)
            {
                return device.DisplayName;
            }

            return base.ToString();
        }
    }
}
