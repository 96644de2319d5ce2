/*
 * Shows a choice of three display modes as radio buttons and keeps it in step with the display
 * mode of a shared DesktopSettings object. The constructor stores that object, LoadSettings copies
 * its mode into the buttons, and SaveSettings writes the checked button back. A click on any
 * button raises OnSettingsChanged so the hosting preferences UI learns of the change.
 * PerformCustomScale recomputes sizes, margins and fonts for a new scale factor from the base
 * class.
 */
using Obrotro.DesktopViewer.PrefUI.Properties;
using Obrotro.Diagnostics.Tracing;
using Obrotro.Settings.Library;
using System;
using System.Drawing;
using System.Windows.Forms;
using MyTraceModuleInstaller = Obrotro.RedirectionManager.TraceModuleInitializer.TraceModuleInstaller;

namespace Obrotro.DesktopViewer.PrefUI
{
	//
	// Summary:
	//     This class contains the implementation for the GUI and settings of the display
	//     tab of the preferences UI.
	internal partial class DisplayPage : PreferencesPage
	{
		/// <summary>
		/// Set by Dispose in the designer part, so the components container is disposed at most
		/// once even if Dispose runs again.
		/// </summary>
		private bool _disposed = false;
		//
		// Summary:
		//     A reference to the DesktopSettings instance that has the current data about the
		//     settings in process.
		private DesktopSettings _desktopSettings;


		//
		// Summary:
		//     This will initialize the page with a handle to the settings/registry implementation
		//     for the current user session/application.
		//
		// Parameters:
		//   ds:
		//     A reference to the instance of the DesktopSettings object for proper registry
		//     interaction.
		public DisplayPage(DesktopSettings ds)
		{
			using (TraceModule<MyTraceModuleInstaller>.TraceEntryExit())
			{
				// Stored before InitializeComponent; LoadSettings and SaveSettings both go through
				// this same reference, so a save changes the caller's object and not a copy.
				_desktopSettings = ds;
				InitializeComponent();
			}
		}

		//
		// Summary:
		//     Load the existing settings (read from the DesktopSettings) into the GUI.
		internal override void LoadSettings()
		{
			using (TraceModule<MyTraceModuleInstaller>.TraceEntryExit())
			{
				// Large checks ActualSize and Fit checks ScaleToFit; AutomaticSize and any other
				// value fall to BestResolution, so one button is always checked after a load.
				switch (_desktopSettings.DisplayMode)
				{
					case DisplayMode.Large:
						radioButton_ActualSize.Checked = true;
						break;
					case DisplayMode.Fit:
						radioButton_ScaleToFit.Checked = true;
						break;
					case DisplayMode.AutomaticSize:
					default:
						radioButton_BestResolution.Checked = true;
						break;
				}
			}
		}


		//
		// Summary:
		//     Save the settings of the user into the settings/registry object for future launches/uses
		//     of the receiver.
		internal override void SaveSettings()
		{
			using (TraceModule<MyTraceModuleInstaller>.TraceEntryExit())
			{
				DisplayMode mode;
				// Mirrors the mapping in LoadSettings; if no button is checked, AutomaticSize is
				// saved, the same mode the load uses as its fallback.
				if (radioButton_ActualSize.Checked)
				{
					mode = DisplayMode.Large;
				}
				else if (radioButton_ScaleToFit.Checked)
				{
					mode = DisplayMode.Fit;
				}
				else
				{
					mode = DisplayMode.AutomaticSize;
				}
				_desktopSettings.DisplayMode = mode;
			}
		}

		/// <summary>
		/// Recomputes layout from fixed base values: pixel sizes, margins and paddings are
		/// multiplied by CustomScale and floored, while fonts are multiplied by the ratio of
		/// CustomScale to InitialCustomScale.
		/// </summary>
		internal override void PerformCustomScale()
		{
			TraceModule<MyTraceModuleInstaller>.TraceInformation("Performing custom scaling: [Scale: {0}, InitialScale: {1}]", CustomScale, InitialCustomScale);
			// With CustomScale 1.5 and InitialCustomScale 1.0, percent is 1.5; with CustomScale
			// 1.5 and InitialCustomScale 1.5, percent is 1 and fonts keep their base point size.
			var percent = CustomScale / InitialCustomScale;

			// At CustomScale 1.25 the page becomes 980 by 575 pixels; flooring also turns a base
			// margin of 3 into 3, not 3.75.
			Size = new Size((int)Math.Floor(784f * CustomScale), (int)Math.Floor(460f * CustomScale));

			flowLayoutPanel_container.Padding = new Padding((int)Math.Floor(3f * CustomScale));
			flowLayoutPanel_container.Size = new Size((int)Math.Floor(784f * CustomScale), (int)Math.Floor(460f * CustomScale));

			flowLayoutPanel_row1.Margin = new Padding((int)Math.Floor(3f * CustomScale));
			flowLayoutPanel_row1.Padding = new Padding((int)Math.Floor(16f * CustomScale));

			flowLayoutPanel_row2.Margin = new Padding((int)Math.Floor(3f * CustomScale));
			flowLayoutPanel_row2.Padding = new Padding((int)Math.Floor(16f * CustomScale));

			flowLayoutPanel_row2_col1.Margin = new Padding((int)Math.Floor(3f * CustomScale));
			flowLayoutPanel_row2_col1.Size = new Size((int)Math.Floor(400f * CustomScale), (int)Math.Floor(260f * CustomScale));

			flowLayoutPanel_row2_col2.Margin = new Padding((int)Math.Floor(3f * CustomScale));
			flowLayoutPanel_row2_col2.Size = new Size((int)Math.Floor(80f * CustomScale), (int)Math.Floor(260f * CustomScale));

			// At percent 1.5 the heading becomes 16.5 point and the option texts 15 point.
			HeadingLabel.Font = new Font("Segoe UI", 11f * percent, FontStyle.Regular, GraphicsUnit.Point, 0);
			HeadingLabel.Margin = new Padding((int)Math.Floor(3f * CustomScale), 0, (int)Math.Floor(3f * CustomScale), 0);

			radioButton_BestResolution.Font = new Font("Segoe UI", 10f * percent, FontStyle.Regular, GraphicsUnit.Point, 0);
			radioButton_BestResolution.Margin = new Padding((int)Math.Floor(5f * CustomScale), (int)Math.Floor(3f * CustomScale), (int)Math.Floor(3f * CustomScale), (int)Math.Floor(3f * CustomScale));
			// Each radio button also gets the absolute scale for its own scaling, not the font
			// ratio.
			radioButton_BestResolution.PerformCustomScale(CustomScale);

			label_BestResolution.Font = new Font("Segoe UI", 10f * percent, FontStyle.Regular, GraphicsUnit.Point, 0);
			// A left margin of 22 against the button's 5 indents each description under its radio
			// button text.
			label_BestResolution.Margin = new Padding((int)Math.Floor(22f * CustomScale), (int)Math.Floor(3f * CustomScale), (int)Math.Floor(3f * CustomScale), (int)Math.Floor(3f * CustomScale));
			// Caps the label width at 330 scaled pixels; a height of 0 sets no height limit, so
			// longer text can take more lines.
			label_BestResolution.MaximumSize = new Size((int)Math.Floor(330f * CustomScale), 0);

			radioButton_ScaleToFit.Font = new Font("Segoe UI", 10f * percent, FontStyle.Regular, GraphicsUnit.Point, 0);
			radioButton_ScaleToFit.Margin = new Padding((int)Math.Floor(5f * CustomScale), (int)Math.Floor(3f * CustomScale), (int)Math.Floor(3f * CustomScale), (int)Math.Floor(3f * CustomScale));
			radioButton_ScaleToFit.PerformCustomScale(CustomScale);

			label_ScaleToFit.Font = new Font("Segoe UI", 10f * percent, FontStyle.Regular, GraphicsUnit.Point, 0);
			label_ScaleToFit.Margin = new Padding((int)Math.Floor(22f * CustomScale), (int)Math.Floor(3f * CustomScale), (int)Math.Floor(3f * CustomScale), (int)Math.Floor(3f * CustomScale));
			label_ScaleToFit.MaximumSize = new Size((int)Math.Floor(330f * CustomScale), 0);

			radioButton_ActualSize.Font = new Font("Segoe UI", 10f * percent, FontStyle.Regular, GraphicsUnit.Point, 0);
			radioButton_ActualSize.Margin = new Padding((int)Math.Floor(5f * CustomScale), (int)Math.Floor(3f * CustomScale), (int)Math.Floor(3f * CustomScale), (int)Math.Floor(3f * CustomScale));
			radioButton_ActualSize.PerformCustomScale(CustomScale);

			label_ActualSize.Font = new Font("Segoe UI", 10f * percent, FontStyle.Regular, GraphicsUnit.Point, 0);
			label_ActualSize.Margin = new Padding((int)Math.Floor(22f * CustomScale), (int)Math.Floor(3f * CustomScale), (int)Math.Floor(3f * CustomScale), (int)Math.Floor(3f * CustomScale));
			label_ActualSize.MaximumSize = new Size((int)Math.Floor(330f * CustomScale), 0);

			pictureBox_BestResolution.Margin = new Padding((int)Math.Floor(3f * CustomScale));
			pictureBox_BestResolution.Size = new Size((int)Math.Floor(70f * CustomScale), (int)Math.Floor(61f * CustomScale));

			// The second and third pictures get a top margin of 9 rather than 3.
			pictureBox_ScaleToFit.Margin = new Padding((int)Math.Floor(3f * CustomScale), (int)Math.Floor(9f * CustomScale), (int)Math.Floor(3f * CustomScale), (int)Math.Floor(3f * CustomScale));
			pictureBox_ScaleToFit.Size = new Size((int)Math.Floor(70f * CustomScale), (int)Math.Floor(61f * CustomScale));

			pictureBox_ActualSize.Margin = new Padding((int)Math.Floor(3f * CustomScale), (int)Math.Floor(9f * CustomScale), (int)Math.Floor(3f * CustomScale), (int)Math.Floor(3f * CustomScale));
			pictureBox_ActualSize.Size = new Size((int)Math.Floor(70f * CustomScale), (int)Math.Floor(61f * CustomScale));
		}

		//
		// Summary:
		//     Event handler for when the user selects one of the radio buttons. Will fire the
		//     OnSettingsChanged event.
		private void ButtonSelected(object sender, EventArgs e)
		{
			using (TraceModule<MyTraceModuleInstaller>.TraceEntryExit())
			{
				// Raised on every click, including a click on the button that is already checked.
				OnSettingsChanged(EventArgs.Empty);
			}
		}
	}
}
