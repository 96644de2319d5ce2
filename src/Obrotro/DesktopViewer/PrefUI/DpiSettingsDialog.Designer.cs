namespace Obrotro.DesktopViewer.PrefUI
{
	partial class DpiSettingsDialog
	{
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label_Dpi = new System.Windows.Forms.Label();
			this.comboBox_Dpi = new System.Windows.Forms.ComboBox();
			this.flowLayoutPanel_container = new System.Windows.Forms.FlowLayoutPanel();
			this.flowLayoutPanel_container.SuspendLayout();
			this.SuspendLayout();
			// 
			// label_Dpi
			// 
			this.label_Dpi.AutoSize = true;
			this.label_Dpi.BackColor = System.Drawing.SystemColors.Control;
			this.label_Dpi.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label_Dpi.Location = new System.Drawing.Point(3, 3);
			this.label_Dpi.Margin = new System.Windows.Forms.Padding(3);
			this.label_Dpi.Name = "label_Dpi";
			this.label_Dpi.Size = new System.Drawing.Size(28, 15);
			this.label_Dpi.TabIndex = 0;
			this.label_Dpi.Text = "DPI:";
			// 
			// comboBox_Dpi
			// 
			this.comboBox_Dpi.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_Dpi.FormattingEnabled = true;
			this.comboBox_Dpi.Location = new System.Drawing.Point(34, 0);
			this.comboBox_Dpi.Margin = new System.Windows.Forms.Padding(0);
			this.comboBox_Dpi.Name = "comboBox_Dpi";
			this.comboBox_Dpi.Size = new System.Drawing.Size(48, 23);
			this.comboBox_Dpi.TabIndex = 4;
			this.comboBox_Dpi.SelectedIndexChanged += new System.EventHandler(this.comboBox_Dpi_SelectedIndexChanged);
			// 
			// flowLayoutPanel_container
			// 
			this.flowLayoutPanel_container.AutoSize = true;
			this.flowLayoutPanel_container.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.flowLayoutPanel_container.Controls.Add(this.label_Dpi);
			this.flowLayoutPanel_container.Controls.Add(this.comboBox_Dpi);
			this.flowLayoutPanel_container.Location = new System.Drawing.Point(0, 0);
			this.flowLayoutPanel_container.Margin = new System.Windows.Forms.Padding(0);
			this.flowLayoutPanel_container.Name = "flowLayoutPanel_container";
			this.flowLayoutPanel_container.Size = new System.Drawing.Size(82, 23);
			this.flowLayoutPanel_container.TabIndex = 5;
			// 
			// DpiSettingsDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.flowLayoutPanel_container);
			this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "DpiSettingsDialog";
			this.Size = new System.Drawing.Size(82, 23);
			this.flowLayoutPanel_container.ResumeLayout(false);
			this.flowLayoutPanel_container.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
