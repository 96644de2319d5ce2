/*
 * Shows the USB devices reported by a UsbManager as one DevicesItem row each inside
 * flowLayoutPanel_Body. The constructor and the Refresh button both call RefreshDevicePage, which
 * disposes every existing row and then builds a fresh row for each device from ListDevices. Each
 * row raises RemoveItem to take itself out of the list. PerformCustomScale resizes the fixed
 * layout and then passes the scale on to every row, and the Learn More link opens a help URL.
 */
#region Using directives

using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Obrotro.RedirectionManager;
using Obrotro.DesktopViewer.PrefUI.Properties;
using BrandingHelper;
using Obrotro.Diagnostics.Tracing;
#endregion

namespace Obrotro.DesktopViewer.PrefUI
{
  partial class DevicesPage : PreferencesPage
  {
    /// <summary>
    /// Taken from the constructor and may be null; RefreshDevicePage checks for null before it
    /// lists devices. It is cleared on dispose.
    /// </summary>
    UsbManager usbManager;
    /// <summary>
    /// Set once by Dispose in the designer partial, so that DisposeUnmanagedResources runs only on
    /// the first call.
    /// </summary>
    private bool _disposed;

    private void DisposeUnmanagedResources()
    {
      using (TraceModule<MyTraceModuleInstaller>.TraceEntryExit())
      {
          // Only drops the reference; the manager passed in is not disposed here.
          usbManager = null;
      }
    }

    public DevicesPage(UsbManager manager)
    {
      using (TraceModule<MyTraceModuleInstaller>.TraceEntryExit())
      {
      usbManager = manager;
      InitializeComponent();
      // When desktop lock is enabled, the Learn More link is hidden.
      if (new DesktopLockConfigHelper.DesktopLockConfigHelper().IsDesktopLockEnabled(out _, IntPtr.Zero))
      {
        linkLabel_LearnMore.Visible = false;
      }
      InitializeAccessibility();
      // The list is filled at construction time, so the page shows devices before the user presses
      // Refresh.
      RefreshDevicePage();
      }
    }

    #region Accessibility

    private void InitializeAccessibility()
    {
      panel_Actions.AccessibleName = "";
    }

    #endregion

    internal override void PerformCustomScale()
    {
      TraceModule<MyTraceModuleInstaller>.TraceInformation("Performing custom scaling: [Scale: {0}, InitialScale: {1}]",[CustomScale, InitialCustomScale] );

      // Fonts scale by the ratio to the initial scale, while sizes and paddings scale by
      // CustomScale directly. For example, CustomScale 1.5 and InitialCustomScale 1.25 give
      // scaleUI 1.2, so the description font becomes 11 × 1.2 = 13.2 pt and the page becomes 1176
      // × 690.
      float scaleUI = CustomScale / InitialCustomScale;

      // Scale current control
      this.Size = new Size((int)Math.Floor(784f*CustomScale), (int)Math.Floor(460f*CustomScale));

      // Scale child controls
      flowLayoutPanel_container.Padding = new Padding((int)Math.Floor(3f*CustomScale));
      // Math.Floor truncates every scaled value; for example, a padding of 3 × 1.5 = 4.5 becomes
      // 4.
      flowLayoutPanel_container.Size = new Size((int)Math.Floor(784f*CustomScale), (int)Math.Floor(460f*CustomScale));

      flowLayoutPanel_row1.Margin = new Padding((int)Math.Floor(3f*CustomScale));
      flowLayoutPanel_row1.Padding = new Padding((int)Math.Floor(16f*CustomScale));
      flowLayoutPanel_row1.Size = new Size((int)Math.Floor(772f*CustomScale), (int)Math.Floor(92f*CustomScale));

      flowLayoutPanel_row2.Margin = new Padding((int)Math.Floor(3f*CustomScale));
      flowLayoutPanel_row2.Padding = new Padding((int)Math.Floor(16f*CustomScale), (int)Math.Floor(10f*CustomScale), (int)Math.Floor(16f*CustomScale), (int)Math.Floor(10f*CustomScale));

      label_Description.Font = new Font("Segoe UI", 11*scaleUI, FontStyle.Regular, GraphicsUnit.Point, 0);
      label_Description.Margin = new Padding((int)Math.Floor(3f*CustomScale),0,(int)Math.Floor(3f*CustomScale),0);

      tableLayoutPanel_Header.Font = new Font("Segoe UI", 10*scaleUI, FontStyle.Bold, GraphicsUnit.Point, 0);
      tableLayoutPanel_Header.Margin = new Padding((int)Math.Floor(3f*CustomScale),0,(int)Math.Floor(3f*CustomScale),0);
      tableLayoutPanel_Header.Size = new Size((int)Math.Floor(734f*CustomScale), (int)Math.Floor(50f*CustomScale));

      headerLabel_Device.Margin = new Padding((int)Math.Floor(3f*CustomScale));
      headerLabel_Device.Size = new Size((int)Math.Floor(290f*CustomScale), (int)Math.Floor(44f*CustomScale));

      headerLabel_CurrentConnection.Margin = new Padding((int)Math.Floor(3f*CustomScale));
      headerLabel_CurrentConnection.Size = new Size((int)Math.Floor(134f*CustomScale), (int)Math.Floor(44f*CustomScale));

      headerLabel_RedirectionStatus.Margin = new Padding((int)Math.Floor(3f*CustomScale));
      headerLabel_RedirectionStatus.Size = new Size((int)Math.Floor(134f*CustomScale), (int)Math.Floor(44f*CustomScale));

      headerLabel_VirtualChannel.Margin = new Padding((int)Math.Floor(3f*CustomScale));
      headerLabel_VirtualChannel.Size = new Size((int)Math.Floor(152f*CustomScale), (int)Math.Floor(44f*CustomScale));

      flowLayoutPanel_Body.Margin = new Padding((int)Math.Floor(3f*CustomScale),0,(int)Math.Floor(3f*CustomScale), (int)Math.Floor(5f*CustomScale));
      flowLayoutPanel_Body.Size = new Size((int)Math.Floor(734f*CustomScale), (int)Math.Floor(243f*CustomScale));

      panel_Actions.Margin = new Padding((int)Math.Floor(3f*CustomScale),0,(int)Math.Floor(3f*CustomScale), 0);
      panel_Actions.Size = new Size((int)Math.Floor(734f*CustomScale), (int)Math.Floor(32f*CustomScale));

      panel_ActionsLeft.Size = new Size((int)Math.Floor(367f*CustomScale), (int)Math.Floor(32f*CustomScale));
      linkLabel_LearnMore.Font = new Font("Segoe UI", 10*scaleUI, FontStyle.Regular, GraphicsUnit.Point, 0);
      linkLabel_LearnMore.Margin = new Padding((int)Math.Floor(3f*CustomScale));

      panel_ActionsRight.Size = new Size((int)Math.Floor(367f*CustomScale), (int)Math.Floor(32f*CustomScale));
      linkLabel_Refresh.Font = new Font("Segoe UI", 10*scaleUI, FontStyle.Regular, GraphicsUnit.Point, 0);

      // Scale custom controls

      foreach (var control in flowLayoutPanel_Body.Controls)
      {
        // Only DevicesItem rows are scaled; any other child of the body is skipped.
        var item = control as DevicesItem;
        if (item != null)
        {
          item.PerformCustomScale(CustomScale, InitialCustomScale);
        }
      }
    }

    private void RemoveDeviceItem(object sender, EventArgs e)
    {
      var item = sender as DevicesItem;
      TraceModule<MyTraceModuleInstaller>.TraceInformation("Removing device: {0}", item.usbDevice.DeviceId);
      flowLayoutPanel_Body.Controls.Remove(item);
      // Removing a control from Controls does not dispose it, so the row is disposed explicitly
      // once it has been detached.
      item.Dispose();
    }

    private void RefreshDevicePage()
    {
      using (TraceModule<MyTraceModuleInstaller>.TraceEntryExit())
      {
      flowLayoutPanel_Body.SuspendLayout();

      // ToArray takes a snapshot, because removing controls while enumerating the live collection
      // would invalidate the enumerator.
      foreach (var control in flowLayoutPanel_Body.Controls.Cast<Control>().ToArray())
      {
        RemoveDeviceItem(control, null);
      }
      // Clears anything still left in the collection after the per-item removal.
      flowLayoutPanel_Body.Controls.Clear();

      // Layout is resumed without an immediate pass, and then a single PerformLayout runs after
      // all the changes.
      flowLayoutPanel_Body.ResumeLayout(false);
      flowLayoutPanel_Body.PerformLayout();

      // With no manager or no devices, the method returns early and leaves the list empty.
      if (usbManager == null)
      {
        TraceModule<MyTraceModuleInstaller>.TraceError("USB manager is null");
        return;
      }

      UsbDevice[] usbDevices = usbManager.ListDevices();
      if (usbDevices == null || usbDevices.Length == 0)
      {
        TraceModule<MyTraceModuleInstaller>.TraceInformation("No devices");
        return;
      }

      flowLayoutPanel_Body.SuspendLayout();

      foreach (var usbDevice in usbDevices)
      {
        var item = new DevicesItem(usbManager, usbDevice);
        // Lets each row ask the page to remove and dispose it.
        item.RemoveItem += RemoveDeviceItem;
        flowLayoutPanel_Body.Controls.Add(item);
      }

      flowLayoutPanel_Body.ResumeLayout(false);
      flowLayoutPanel_Body.PerformLayout();
      }
    }

    private void LinkLabel_LearnMore_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      using (TraceModule<MyTraceModuleInstaller>.TraceEntryExit())
      {
      try
      {
        // Uses the branded HelpURL when it is set, otherwise the resource URL. UseShellExecute =
        // true makes the shell open the URL with its default handler.
        Process.Start(new ProcessStartInfo(string.IsNullOrEmpty(BrandingHelper.BrandingHelper.HelpURL) ? Resources.DevicesLearnMoreURL : BrandingHelper.BrandingHelper.HelpURL) { UseShellExecute = true });
      }
      catch (Exception exception)
      {
        // A failure to open the link is shown to the user and traced, not rethrown.
        MessageBox.Show(exception.Message, BrandingHelperUI.BrandingHelperUI.BrandName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        TraceModule<MyTraceModuleInstaller>.TraceInformation("Exception: {0}", exception.Message);
      }
      }
    }

    private void LinkLabel_Refresh_Click(object sender, EventArgs e)
    {
      // Rebuilds the whole list from the manager rather than updating rows in place.
      RefreshDevicePage();
    }
  }
}
