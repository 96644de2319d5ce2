using System.Windows.Forms;
using Obrotro.Diagnostics.Tracing;

namespace Obrotro.DesktopViewer.PrefUI;

partial class PreferencesDialog
{
	/// <summary>
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.IContainer components = null;

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
	protected override void Dispose(bool disposing)
	{
		using TraceModule<MyTraceModuleInstaller>.TC tc = TraceModule<MyTraceModuleInstaller>.TraceEntryExit();

		if (!_disposed)
		{
			if (disposing)
			{
				DisposeManagedResources();
				components?.Dispose();
				components = null;
			}
			DisposeUnmanagedResources();
			_disposed = true;
		}

		base.Dispose(disposing);
	}

	#region Windows Form Designer generated code

	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new(typeof(PreferencesDialog));
		button_Apply = new Button();
		button_Cancel = new Button();
		button_OK = new Button();
		flowLayoutPanel_TabButtons = new FlowLayoutPanel();
		button_Devices = new TabButton();
		button_FileAccess = new TabButton();
		button_Connections = new TabButton();
		button_Display = new TabButton();
		button_MonitorLayout = new TabButton();
		panel_TabPage = new Panel();
		flowLayoutPanel_FooterButtons = new FlowLayoutPanel();
		panel_Container = new FlowLayoutPanel();
		flowLayoutPanel_TabButtons.SuspendLayout();
		flowLayoutPanel_FooterButtons.SuspendLayout();
		panel_Container.SuspendLayout();
		SuspendLayout();
		// 
		// button_Apply
		// 
		resources.ApplyResources(button_Apply, "button_Apply");
		button_Apply.Name = "button_Apply";
		button_Apply.UseVisualStyleBackColor = true;
		button_Apply.Click += new System.EventHandler(OkApply_Clicked);
		// 
		// button_Cancel
		// 
		resources.ApplyResources(button_Cancel, "button_Cancel");
		button_Cancel.DialogResult = DialogResult.Cancel;
		button_Cancel.Name = "button_Cancel";
		button_Cancel.UseVisualStyleBackColor = true;
		button_Cancel.Click += new System.EventHandler(Cancel_Clicked);
		// 
		// button_OK
		// 
		resources.ApplyResources(button_OK, "button_OK");
		button_OK.DialogResult = DialogResult.OK;
		button_OK.Name = "button_OK";
		button_OK.UseVisualStyleBackColor = true;
		button_OK.Click += new System.EventHandler(OkApply_Clicked);
		// 
		// flowLayoutPanel_TabButtons
		// 
		flowLayoutPanel_TabButtons.AccessibleRole = AccessibleRole.PageTabList;
		resources.ApplyResources(flowLayoutPanel_TabButtons, "flowLayoutPanel_TabButtons");
		flowLayoutPanel_TabButtons.BackColor = System.Drawing.Color.FromArgb(51, 51, 51);
		flowLayoutPanel_TabButtons.Controls.Add(button_Devices);
		flowLayoutPanel_TabButtons.Controls.Add(button_FileAccess);
		flowLayoutPanel_TabButtons.Controls.Add(button_Connections);
		flowLayoutPanel_TabButtons.Controls.Add(button_Display);
		flowLayoutPanel_TabButtons.Controls.Add(button_MonitorLayout);
		flowLayoutPanel_TabButtons.Name = "flowLayoutPanel_TabButtons";
		// 
		// button_Devices
		// 
		button_Devices.AccessibleRole = AccessibleRole.PageTab;
		resources.ApplyResources(button_Devices, "button_Devices");
		button_Devices.BackColor = System.Drawing.Color.FromArgb(51, 51, 51);
		button_Devices.FlatAppearance.BorderSize = 0;
		button_Devices.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ControlLight;
		button_Devices.ForeColor = System.Drawing.Color.White;
		button_Devices.Name = "button_Devices";
		button_Devices.TabStop = false;
		button_Devices.UseVisualStyleBackColor = false;
		button_Devices.Click += new System.EventHandler(TabButton_Select);
		button_Devices.Enter += new System.EventHandler(TabButton_Select);
		// 
		// button_FileAccess
		// 
		button_FileAccess.AccessibleRole = AccessibleRole.PageTab;
		resources.ApplyResources(button_FileAccess, "button_FileAccess");
		button_FileAccess.BackColor = System.Drawing.Color.FromArgb(51, 51, 51);
		button_FileAccess.FlatAppearance.BorderSize = 0;
		button_FileAccess.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ControlLight;
		button_FileAccess.ForeColor = System.Drawing.Color.White;
		button_FileAccess.Name = "button_FileAccess";
		button_FileAccess.TabStop = false;
		button_FileAccess.UseVisualStyleBackColor = false;
		button_FileAccess.Click += new System.EventHandler(TabButton_Select);
		button_FileAccess.Enter += new System.EventHandler(TabButton_Select);
		// 
		// button_Connections
		// 
		button_Connections.AccessibleRole = AccessibleRole.PageTab;
		resources.ApplyResources(button_Connections, "button_Connections");
		button_Connections.BackColor = System.Drawing.Color.FromArgb(51, 51, 51);
		button_Connections.FlatAppearance.BorderSize = 0;
		button_Connections.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ControlLight;
		button_Connections.ForeColor = System.Drawing.Color.White;
		button_Connections.Name = "button_Connections";
		button_Connections.TabStop = false;
		button_Connections.UseVisualStyleBackColor = false;
		button_Connections.Click += new System.EventHandler(TabButton_Select);
		button_Connections.Enter += new System.EventHandler(TabButton_Select);
		// 
		// button_Display
		// 
		button_Display.AccessibleRole = AccessibleRole.PageTab;
		resources.ApplyResources(button_Display, "button_Display");
		button_Display.BackColor = System.Drawing.Color.FromArgb(51, 51, 51);
		button_Display.FlatAppearance.BorderSize = 0;
		button_Display.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ControlLight;
		button_Display.ForeColor = System.Drawing.Color.White;
		button_Display.Name = "button_Display";
		button_Display.TabStop = false;
		button_Display.UseVisualStyleBackColor = false;
		button_Display.Click += new System.EventHandler(TabButton_Select);
		button_Display.Enter += new System.EventHandler(TabButton_Select);
		// 
		// button_MonitorLayout
		// 
		button_MonitorLayout.AccessibleRole = AccessibleRole.PageTab;
		resources.ApplyResources(button_MonitorLayout, "button_MonitorLayout");
		button_MonitorLayout.BackColor = System.Drawing.Color.FromArgb(51, 51, 51);
		button_MonitorLayout.FlatAppearance.BorderSize = 0;
		button_MonitorLayout.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.ControlLight;
		button_MonitorLayout.ForeColor = System.Drawing.Color.White;
		button_MonitorLayout.Name = "button_MonitorLayout";
		button_MonitorLayout.TabStop = false;
		button_MonitorLayout.UseVisualStyleBackColor = false;
		button_MonitorLayout.Click += new System.EventHandler(TabButton_Select);
		button_MonitorLayout.Enter += new System.EventHandler(TabButton_Select);
		// 
		// panel_TabPage
		// 
		panel_TabPage.AccessibleRole = AccessibleRole.None;
		panel_TabPage.BackColor = System.Drawing.SystemColors.Window;
		panel_TabPage.ForeColor = System.Drawing.SystemColors.WindowText;
		resources.ApplyResources(panel_TabPage, "panel_TabPage");
		panel_TabPage.Name = "panel_TabPage";
		// 
		// flowLayoutPanel_FooterButtons
		// 
		resources.ApplyResources(flowLayoutPanel_FooterButtons, "flowLayoutPanel_FooterButtons");
		flowLayoutPanel_FooterButtons.BackColor = System.Drawing.SystemColors.Control;
		flowLayoutPanel_FooterButtons.Controls.Add(button_Apply);
		flowLayoutPanel_FooterButtons.Controls.Add(button_Cancel);
		flowLayoutPanel_FooterButtons.Controls.Add(button_OK);
		flowLayoutPanel_FooterButtons.Name = "flowLayoutPanel_FooterButtons";
		// 
		// panel_Container
		resources.ApplyResources(this.panel_Container, "panel_Container");
		this.panel_Container.BackColor = System.Drawing.Color.FromArgb(51, 51, 51);
		this.panel_Container.Controls.Add(this.flowLayoutPanel_TabButtons);
		this.panel_Container.Controls.Add(this.panel_TabPage);
		this.panel_Container.Controls.Add(this.flowLayoutPanel_FooterButtons);
		this.panel_Container.Name = "panel_Container";
		// 
		// PreferencesDialog
		// 
		AcceptButton = button_OK;
		resources.ApplyResources(this, "$this");
		AutoScaleMode = AutoScaleMode.Dpi;
		CancelButton = button_Cancel;
		Controls.Add(panel_Container);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		KeyPreview = true;
		MaximizeBox = false;
		MinimizeBox = false;
		Name = "PreferencesDialog";
		ShowInTaskbar = false;
		SizeGripStyle = SizeGripStyle.Hide;
		Load += new System.EventHandler(Prefs_Load);
		Shown += new System.EventHandler(PreferencesDialog_Shown);
		flowLayoutPanel_TabButtons.ResumeLayout(false);
		flowLayoutPanel_TabButtons.PerformLayout();
		flowLayoutPanel_FooterButtons.ResumeLayout(false);
		flowLayoutPanel_FooterButtons.PerformLayout();
		panel_Container.ResumeLayout(false);
		panel_Container.PerformLayout();
		ResumeLayout(false);
		PerformLayout();
	}

	#endregion

	private System.Windows.Forms.Button button_Apply;
	private Button button_Cancel;
	private Button button_OK;
	private Panel panel_TabPage;
	private FlowLayoutPanel flowLayoutPanel_TabButtons;
	private TabButton button_Devices;
	private TabButton button_FileAccess;
	private TabButton button_Connections;
	private TabButton button_Display;
	private TabButton button_MonitorLayout;
	private FlowLayoutPanel flowLayoutPanel_FooterButtons;
	private FlowLayoutPanel panel_Container;
}
