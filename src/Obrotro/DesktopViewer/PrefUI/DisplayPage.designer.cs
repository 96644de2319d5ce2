namespace Obrotro.DesktopViewer.PrefUI
{
	using Obrotro.Diagnostics.Tracing;
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using TCBase = Obrotro.Diagnostics.Tracing.TC;

	partial class DisplayPage : PreferencesPage
	{
		//
		// Summary:
		//     Cleanup/Dispose of any resources used by this UserControl.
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
					_disposed = true;
				}
				base.Dispose(disposing);
			}

		}

		#region Component Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private Label HeadingLabel;
		private CtxRadioButton radioButton_BestResolution;
		private CtxRadioButton radioButton_ActualSize;
		private CtxRadioButton radioButton_ScaleToFit;
		private Label label_ActualSize;
		private Label label_ScaleToFit;
		private Label label_BestResolution;
		private PictureBox pictureBox_ActualSize;
		private PictureBox pictureBox_ScaleToFit;
		private PictureBox pictureBox_BestResolution;
		private FlowLayoutPanel flowLayoutPanel_row2_col2;
		private FlowLayoutPanel flowLayoutPanel_container;
		private FlowLayoutPanel flowLayoutPanel_row1;
		private FlowLayoutPanel flowLayoutPanel_row2;
		private FlowLayoutPanel flowLayoutPanel_row2_col1;

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(DisplayPage));
			this.flowLayoutPanel_container = new FlowLayoutPanel();
			this.flowLayoutPanel_row1 = new FlowLayoutPanel();
			this.HeadingLabel = new Label();
			this.flowLayoutPanel_row2 = new FlowLayoutPanel();
			this.flowLayoutPanel_row2_col2 = new FlowLayoutPanel();
			this.pictureBox_BestResolution = new System.Windows.Forms.PictureBox();
			this.pictureBox_ScaleToFit = new System.Windows.Forms.PictureBox();
			this.pictureBox_ActualSize = new System.Windows.Forms.PictureBox();
			this.flowLayoutPanel_row2_col1 = new System.Windows.Forms.FlowLayoutPanel();
			this.radioButton_BestResolution = new CtxRadioButton();
			this.label_BestResolution = new Label();
			this.radioButton_ScaleToFit = new CtxRadioButton();
			this.label_ScaleToFit = new Label();
			this.radioButton_ActualSize = new CtxRadioButton();
			this.label_ActualSize = new Label();
			this.flowLayoutPanel_container.SuspendLayout();
			this.flowLayoutPanel_row1.SuspendLayout();
			this.flowLayoutPanel_row2.SuspendLayout();
			this.flowLayoutPanel_row2_col2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox_BestResolution)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox_ScaleToFit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox_ActualSize)).BeginInit();
			this.flowLayoutPanel_row2_col1.SuspendLayout();
			this.SuspendLayout();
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
			resources.ApplyResources(this.flowLayoutPanel_row1, "flowLayoutPanel_row1");
			this.flowLayoutPanel_row1.Controls.Add(this.HeadingLabel);
			this.flowLayoutPanel_row1.Name = "flowLayoutPanel_row1";
			// 
			// HeadingLabel
			// 
			resources.ApplyResources(this.HeadingLabel, "HeadingLabel");
			this.HeadingLabel.ForeColor = SystemColors.GrayText;
			this.HeadingLabel.Name = "HeadingLabel";
			// 
			// flowLayoutPanel_row2
			// 
			resources.ApplyResources(this.flowLayoutPanel_row2, "flowLayoutPanel_row2");
			this.flowLayoutPanel_row2.Controls.Add(this.flowLayoutPanel_row2_col2);
			this.flowLayoutPanel_row2.Controls.Add(this.flowLayoutPanel_row2_col1);
			this.flowLayoutPanel_row2.Name = "flowLayoutPanel_row2";
			// 
			// flowLayoutPanel_row2_col2
			// 
			resources.ApplyResources(this.flowLayoutPanel_row2_col2, "flowLayoutPanel_row2_col2");
			this.flowLayoutPanel_row2_col2.Controls.Add(this.pictureBox_BestResolution);
			this.flowLayoutPanel_row2_col2.Controls.Add(this.pictureBox_ScaleToFit);
			this.flowLayoutPanel_row2_col2.Controls.Add(this.pictureBox_ActualSize);
			this.flowLayoutPanel_row2_col2.Name = "flowLayoutPanel_row2_col2";
			// 
			// pictureBox_BestResolution
			// 
			this.pictureBox_BestResolution.BackColor = SystemColors.Window;
			this.pictureBox_BestResolution.Image = Obrotro.DesktopViewer.PrefUI.Properties.Resources._000_DisplayAppearanceBest_h32bit_70x61;
			resources.ApplyResources(this.pictureBox_BestResolution, "pictureBox_BestResolution");
			this.pictureBox_BestResolution.Name = "pictureBox_BestResolution";
			this.pictureBox_BestResolution.TabStop = false;
			// 
			// pictureBox_ScaleToFit
			// 
			this.pictureBox_ScaleToFit.BackColor = SystemColors.Window;
			this.pictureBox_ScaleToFit.Image = Obrotro.DesktopViewer.PrefUI.Properties.Resources._000_DisplayAppearanceScale_h32bit_70x61;
			resources.ApplyResources(this.pictureBox_ScaleToFit, "pictureBox_ScaleToFit");
			this.pictureBox_ScaleToFit.Name = "pictureBox_ScaleToFit";
			this.pictureBox_ScaleToFit.TabStop = false;
			// 
			// pictureBox_ActualSize
			// 
			this.pictureBox_ActualSize.BackColor = SystemColors.Window;
			this.pictureBox_ActualSize.Image = Obrotro.DesktopViewer.PrefUI.Properties.Resources._000_DisplayAppearanceActual_h32bit_70x61;
			resources.ApplyResources(this.pictureBox_ActualSize, "pictureBox_ActualSize");
			this.pictureBox_ActualSize.Name = "pictureBox_ActualSize";
			this.pictureBox_ActualSize.TabStop = false;
			// 
			// flowLayoutPanel_row2_col1
			// 
			resources.ApplyResources(this.flowLayoutPanel_row2_col1, "flowLayoutPanel_row2_col1");
			this.flowLayoutPanel_row2_col1.Controls.Add(this.radioButton_BestResolution);
			this.flowLayoutPanel_row2_col1.Controls.Add(this.label_BestResolution);
			this.flowLayoutPanel_row2_col1.Controls.Add(this.radioButton_ScaleToFit);
			this.flowLayoutPanel_row2_col1.Controls.Add(this.label_ScaleToFit);
			this.flowLayoutPanel_row2_col1.Controls.Add(this.radioButton_ActualSize);
			this.flowLayoutPanel_row2_col1.Controls.Add(this.label_ActualSize);
			this.flowLayoutPanel_row2_col1.Name = "flowLayoutPanel_row2_col1";
			// 
			// radioButton_BestResolution
			// 
			resources.ApplyResources(this.radioButton_BestResolution, "radioButton_BestResolution");
			this.radioButton_BestResolution.ForeColor = SystemColors.ControlText;
			this.radioButton_BestResolution.Name = "radioButton_BestResolution";
			this.radioButton_BestResolution.TabStop = true;
			this.radioButton_BestResolution.UseVisualStyleBackColor = true;
			this.radioButton_BestResolution.Click += new EventHandler(this.ButtonSelected);
			// 
			// label_BestResolution
			// 
			resources.ApplyResources(this.label_BestResolution, "label_BestResolution");
			this.label_BestResolution.ForeColor = SystemColors.GrayText;
			this.label_BestResolution.Name = "label_BestResolution";
			// 
			// radioButton_ScaleToFit
			// 
			resources.ApplyResources(this.radioButton_ScaleToFit, "radioButton_ScaleToFit");
			this.radioButton_ScaleToFit.ForeColor = SystemColors.ControlText;
			this.radioButton_ScaleToFit.Name = "radioButton_ScaleToFit";
			this.radioButton_ScaleToFit.TabStop = true;
			this.radioButton_ScaleToFit.UseVisualStyleBackColor = true;
			this.radioButton_ScaleToFit.Click += new EventHandler(this.ButtonSelected);
			// 
			// label_ScaleToFit
			// 
			resources.ApplyResources(this.label_ScaleToFit, "label_ScaleToFit");
			this.label_ScaleToFit.ForeColor = SystemColors.GrayText;
			this.label_ScaleToFit.Name = "label_ScaleToFit";
			// 
			// radioButton_ActualSize
			// 
			resources.ApplyResources(this.radioButton_ActualSize, "radioButton_ActualSize");
			this.radioButton_ActualSize.ForeColor = SystemColors.ControlText;
			this.radioButton_ActualSize.Name = "radioButton_ActualSize";
			this.radioButton_ActualSize.TabStop = true;
			this.radioButton_ActualSize.UseVisualStyleBackColor = true;
			this.radioButton_ActualSize.Click += new EventHandler(this.ButtonSelected);
			// 
			// label_ActualSize
			// 
			resources.ApplyResources(this.label_ActualSize, "label_ActualSize");
			this.label_ActualSize.ForeColor = SystemColors.GrayText;
			this.label_ActualSize.Name = "label_ActualSize";
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.BackColor = SystemColors.Window;
			this.Controls.Add(this.flowLayoutPanel_container);
			this.Name = "DisplayPage";
			this.flowLayoutPanel_container.ResumeLayout(false);
			this.flowLayoutPanel_container.PerformLayout();
			this.flowLayoutPanel_row1.ResumeLayout(false);
			this.flowLayoutPanel_row1.PerformLayout();
			this.flowLayoutPanel_row2.ResumeLayout(false);
			this.flowLayoutPanel_row2.PerformLayout();
			this.flowLayoutPanel_row2_col2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox_BestResolution)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox_ScaleToFit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox_ActualSize)).EndInit();
			this.flowLayoutPanel_row2_col1.ResumeLayout(false);
			this.flowLayoutPanel_row2_col1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
