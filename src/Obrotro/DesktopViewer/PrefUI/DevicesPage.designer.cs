#region Using directives

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Obrotro.Diagnostics.Tracing;
#endregion

namespace Obrotro.DesktopViewer.PrefUI
{
  partial class DevicesPage
  {
    private IContainer components;
    private Label label_Description;
    private TableLayoutPanel tableLayoutPanel_Header;
    private Label headerLabel_Device;
    private Label headerLabel_CurrentConnection;
    private Label headerLabel_RedirectionStatus;
    private Label headerLabel_VirtualChannel;
    private FlowLayoutPanel flowLayoutPanel_container;
    private FlowLayoutPanel flowLayoutPanel_row1;
    private FlowLayoutPanel flowLayoutPanel_row2;
    private FlowLayoutPanel flowLayoutPanel_Body;
    private FlowLayoutPanel panel_Actions;
    private Button linkLabel_Refresh;
    private LinkLabel linkLabel_LearnMore;
    private FlowLayoutPanel panel_ActionsLeft;
    private FlowLayoutPanel panel_ActionsRight;

    protected override void Dispose(bool disposing)
    {
      using (TraceModule<MyTraceModuleInstaller>.TraceEntryExit())
      {
      if (!_disposed)
      {
        if (disposing)
        {
          components?.Dispose();
                  components = null;
        }

        DisposeUnmanagedResources();
        _disposed = true;
      }

      base.Dispose(disposing);
      }
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DevicesPage));
      this.label_Description = new System.Windows.Forms.Label();
      this.tableLayoutPanel_Header = new System.Windows.Forms.TableLayoutPanel();
      this.headerLabel_VirtualChannel = new System.Windows.Forms.Label();
      this.headerLabel_RedirectionStatus = new System.Windows.Forms.Label();
      this.headerLabel_CurrentConnection = new System.Windows.Forms.Label();
      this.headerLabel_Device = new System.Windows.Forms.Label();
      this.flowLayoutPanel_container = new System.Windows.Forms.FlowLayoutPanel();
      this.flowLayoutPanel_row1 = new System.Windows.Forms.FlowLayoutPanel();
      this.flowLayoutPanel_row2 = new System.Windows.Forms.FlowLayoutPanel();
      this.flowLayoutPanel_Body = new System.Windows.Forms.FlowLayoutPanel();
      this.panel_Actions = new System.Windows.Forms.FlowLayoutPanel();
      this.panel_ActionsLeft = new System.Windows.Forms.FlowLayoutPanel();
      this.linkLabel_LearnMore = new System.Windows.Forms.LinkLabel();
      this.panel_ActionsRight = new System.Windows.Forms.FlowLayoutPanel();
      this.linkLabel_Refresh = new System.Windows.Forms.Button();
      this.tableLayoutPanel_Header.SuspendLayout();
      this.flowLayoutPanel_container.SuspendLayout();
      this.flowLayoutPanel_row1.SuspendLayout();
      this.flowLayoutPanel_row2.SuspendLayout();
      this.panel_Actions.SuspendLayout();
      this.panel_ActionsLeft.SuspendLayout();
      this.panel_ActionsRight.SuspendLayout();
      this.SuspendLayout();
      // 
      // label_Description
      // 
      resources.ApplyResources(this.label_Description, "label_Description");
      this.label_Description.ForeColor = System.Drawing.SystemColors.GrayText;
      this.label_Description.Name = "label_Description";
      // 
      // tableLayoutPanel_Header
      // 
      resources.ApplyResources(this.tableLayoutPanel_Header, "tableLayoutPanel_Header");
      this.tableLayoutPanel_Header.AccessibleRole = System.Windows.Forms.AccessibleRole.RowHeader;
      this.tableLayoutPanel_Header.Controls.Add(this.headerLabel_VirtualChannel, 3, 0);
      this.tableLayoutPanel_Header.Controls.Add(this.headerLabel_RedirectionStatus, 2, 0);
      this.tableLayoutPanel_Header.Controls.Add(this.headerLabel_CurrentConnection, 1, 0);
      this.tableLayoutPanel_Header.Controls.Add(this.headerLabel_Device, 0, 0);
      this.tableLayoutPanel_Header.ForeColor = System.Drawing.SystemColors.ControlText;
      this.tableLayoutPanel_Header.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
      this.tableLayoutPanel_Header.Name = "tableLayoutPanel_Header";
      // 
      // headerLabel_VirtualChannel
      // 
      this.headerLabel_VirtualChannel.AccessibleRole = System.Windows.Forms.AccessibleRole.ColumnHeader;
      this.headerLabel_VirtualChannel.ForeColor = System.Drawing.SystemColors.ControlText;
      resources.ApplyResources(this.headerLabel_VirtualChannel, "headerLabel_VirtualChannel");
      this.headerLabel_VirtualChannel.Name = "headerLabel_VirtualChannel";
      // 
      // headerLabel_RedirectionStatus
      // 
      this.headerLabel_RedirectionStatus.AccessibleRole = System.Windows.Forms.AccessibleRole.ColumnHeader;
      this.headerLabel_RedirectionStatus.ForeColor = System.Drawing.SystemColors.ControlText;
      resources.ApplyResources(this.headerLabel_RedirectionStatus, "headerLabel_RedirectionStatus");
      this.headerLabel_RedirectionStatus.Name = "headerLabel_RedirectionStatus";
      // 
      // headerLabel_CurrentConnection
      // 
      this.headerLabel_CurrentConnection.AccessibleRole = System.Windows.Forms.AccessibleRole.ColumnHeader;
      this.headerLabel_CurrentConnection.ForeColor = System.Drawing.SystemColors.ControlText;
      resources.ApplyResources(this.headerLabel_CurrentConnection, "headerLabel_CurrentConnection");
      this.headerLabel_CurrentConnection.Name = "headerLabel_CurrentConnection";
      // 
      // headerLabel_Device
      // 
      this.headerLabel_Device.AccessibleRole = System.Windows.Forms.AccessibleRole.ColumnHeader;
      this.headerLabel_Device.ForeColor = System.Drawing.SystemColors.ControlText;
      resources.ApplyResources(this.headerLabel_Device, "headerLabel_Device");
      this.headerLabel_Device.Name = "headerLabel_Device";
      // 
      // flowLayoutPanel_container
      // 
      this.flowLayoutPanel_container.Controls.Add(this.flowLayoutPanel_row1);
      this.flowLayoutPanel_container.Controls.Add(this.flowLayoutPanel_row2);
      resources.ApplyResources(this.flowLayoutPanel_container, "flowLayoutPanel_container");
      this.flowLayoutPanel_container.Name = "flowLayoutPanel_container";
      // 
      // flowLayoutPanel_row1
      // 
      this.flowLayoutPanel_row1.Controls.Add(this.label_Description);
      resources.ApplyResources(this.flowLayoutPanel_row1, "flowLayoutPanel_row1");
      this.flowLayoutPanel_row1.Name = "flowLayoutPanel_row1";
      // 
      // flowLayoutPanel_row2
      // 
      resources.ApplyResources(this.flowLayoutPanel_row2, "flowLayoutPanel_row2");
      this.flowLayoutPanel_row2.Controls.Add(this.tableLayoutPanel_Header);
      this.flowLayoutPanel_row2.Controls.Add(this.flowLayoutPanel_Body);
      this.flowLayoutPanel_row2.Controls.Add(this.panel_Actions);
      this.flowLayoutPanel_row2.Name = "flowLayoutPanel_row2";
      // 
      // flowLayoutPanel_Body
      // 
      resources.ApplyResources(this.flowLayoutPanel_Body, "flowLayoutPanel_Body");
      this.flowLayoutPanel_Body.AccessibleRole = System.Windows.Forms.AccessibleRole.List;
      this.flowLayoutPanel_Body.Name = "flowLayoutPanel_Body";
      // 
      // panel_Actions
      // 
      this.panel_Actions.Controls.Add(this.panel_ActionsLeft);
      this.panel_Actions.Controls.Add(this.panel_ActionsRight);
      resources.ApplyResources(this.panel_Actions, "panel_Actions");
      this.panel_Actions.Name = "panel_Actions";
      // 
      // panel_ActionsLeft
      // 
      this.panel_ActionsLeft.Controls.Add(this.linkLabel_LearnMore);
      resources.ApplyResources(this.panel_ActionsLeft, "panel_ActionsLeft");
      this.panel_ActionsLeft.Name = "panel_ActionsLeft";
      // 
      // linkLabel_LearnMore
      // 
      resources.ApplyResources(this.linkLabel_LearnMore, "linkLabel_LearnMore");
      this.linkLabel_LearnMore.Name = "linkLabel_LearnMore";
      this.linkLabel_LearnMore.TabStop = true;
      this.linkLabel_LearnMore.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabel_LearnMore_LinkClicked);
      // 
      // panel_ActionsRight
      // 
      this.panel_ActionsRight.Controls.Add(this.linkLabel_Refresh);
      resources.ApplyResources(this.panel_ActionsRight, "panel_ActionsRight");
      this.panel_ActionsRight.Name = "panel_ActionsRight";
      // 
      // linkLabel_Refresh
      // 
      resources.ApplyResources(this.linkLabel_Refresh, "linkLabel_Refresh");
      this.linkLabel_Refresh.Name = "linkLabel_Refresh";
      this.linkLabel_Refresh.UseVisualStyleBackColor = false;
      this.linkLabel_Refresh.Click += new System.EventHandler(this.LinkLabel_Refresh_Click);
      // 
      // $this
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.BackColor = System.Drawing.SystemColors.Window;
      this.Controls.Add(this.flowLayoutPanel_container);
      this.Name = "DevicesPage";
      this.tableLayoutPanel_Header.ResumeLayout(false);
      this.flowLayoutPanel_container.ResumeLayout(false);
      this.flowLayoutPanel_container.PerformLayout();
      this.flowLayoutPanel_row1.ResumeLayout(false);
      this.flowLayoutPanel_row1.PerformLayout();
      this.flowLayoutPanel_row2.ResumeLayout(false);
      this.panel_Actions.ResumeLayout(false);
      this.panel_ActionsLeft.ResumeLayout(false);
      this.panel_ActionsLeft.PerformLayout();
      this.panel_ActionsRight.ResumeLayout(false);
      this.panel_ActionsRight.PerformLayout();
      this.ResumeLayout(false);

    }

  }
}
