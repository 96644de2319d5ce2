/*
 * Offers a drop-down of DPI values, reports the chosen one through the DPI property and the DpiSet
 * event, and scales its own font and margins to the DPI of its window when built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime;
using System.Windows.Forms;

using Obrotro.DesktopViewer.Native;


namespace Obrotro.DesktopViewer.PrefUI
{
	public partial class DpiSettingsDialog : UserControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label_Dpi;
		private System.Windows.Forms.ComboBox comboBox_Dpi;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel_container;
		private readonly float initialDpi;

		public DpiSettingsDialog(float dpi)
		{
			initialDpi = dpi;
			InitializeComponent();
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);

			// Eleven entries: 100, 125, 150 and so on up to 350.
			this.comboBox_Dpi.Items.AddRange(Enumerable.Range(0, 11).Select(x => (100 + 25 * x).ToString()).ToArray());
			// If the truncated dpi value is not in the list, IndexOf returns -1 and nothing is
			// selected. DPI then gives the value the dialog was built with.
			this.comboBox_Dpi.SelectedIndex = this.comboBox_Dpi.Items.IndexOf(((int)dpi).ToString());

			// Reading Handle creates the window handle so GetDpiForWindow can be asked; at 144 DPI
			// newDpi is 1.5, and with 96 as the current width oldScale is 1, giving a 13.5 point
			// font.
			float oldScale = this.CurrentAutoScaleDimensions.Width / DpiConstants.DEFAULT_DPI_96;
			float newDpi = NativeMethods.GetDpiForWindow(this.Handle) / (float)DpiConstants.DEFAULT_DPI_96;

			PerformCustomScale(newDpi, oldScale);
		}

		protected void OnDpiSet(EventArgs e)
		{
			DpiSet.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler DpiSet;

		/// <summary>
		/// The selected item is a string and is parsed back to an integer here.
		/// </summary>
		public float DPI { get { return comboBox_Dpi.SelectedIndex < 0 ? initialDpi : int.Parse((string)comboBox_Dpi.Items[comboBox_Dpi.SelectedIndex]); } }

		internal void PerformCustomScale(float scale, float initialScale)
		{
			var percent = scale / initialScale;
			this.Font = new Font("Segoe UI", 9f * percent, FontStyle.Regular, GraphicsUnit.Point, 0);

			label_Dpi.Margin = new Padding((int)Math.Floor(3f * scale));
			comboBox_Dpi.Margin = new Padding((int)Math.Floor(3f * scale));
			comboBox_Dpi.Size = new Size((int)Math.Floor(48f * scale), (int)Math.Floor(23f * scale));
		}

		private void comboBox_Dpi_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Setting SelectedIndex in the constructor also fires this handler, but no subscriber
			// exists yet, so no DpiSet is raised then.
			if (DpiSet != null)
			{
				OnDpiSet(EventArgs.Empty);
				this.OnLostFocus(EventArgs.Empty);
			}
		}
	}
}
