/*
 * Edits the artificial monitor layout held in a PerDesktopSettings object through a drawable
 * layout view. LoadSettings copies the stored monitors, primary monitor and layout flag into the
 * view. SaveSettings builds a new ArtificialMonitorLayout from the view and writes it back, so
 * edits stay in the view until then. Each change the view reports becomes a settings change, the
 * radio buttons choose the split orientation, and PerformCustomScale resizes the page and its
 * children for a display scale.
 */
using Obrotro.Diagnostics.Tracing;
using Obrotro.Settings.Library;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Obrotro.DesktopViewer.PrefUI;

internal partial class ArtificialMonitorLayoutPage : PreferencesPage
{
    private readonly PerDesktopSettings _PerDesktopSettings;

    public ArtificialMonitorLayoutPage(PerDesktopSettings pds)
    {
        using var _ =
            MyTraceModuleInstaller.TraceEntryExit();
        _PerDesktopSettings = pds;
        InitializeComponent();
    }

    internal override void LoadSettings()
    {
        using var _ =
            MyTraceModuleInstaller.TraceEntryExit();
        var model = _PerDesktopSettings.ArtificialMonitorLayout;
        drawableMonitorLayoutView.LoadLayout(
            model.ArtificialMonitors, model.PrimaryMonitor, model.SetLayout
        );
        drawableMonitorLayoutView.LoadDPIDialogs();
    }

    internal override void SaveSettings()
    {
        using var _ =
            MyTraceModuleInstaller.TraceEntryExit();
        // Builds a new model from the view's current state and replaces the stored one whole,
        // rather than changing it in place.
        var model = new ArtificialMonitorLayout(
            drawableMonitorLayoutView.ArtificialMonitors,
            drawableMonitorLayoutView.PrimaryMonitor,
            drawableMonitorLayoutView.SetLayout
        );
        _PerDesktopSettings.ArtificialMonitorLayout = model;
    }

    internal override void PerformCustomScale()
    {
        MyTraceModuleInstaller.TraceInformation(
            "Performing custom scaling: " +
                "[Scale: {0}, InitialScale: {1}]",
            CustomScale, InitialCustomScale
        );
        // Sizes below are base pixel values times CustomScale, floored. Fonts, given in points,
        // grow only by the ratio of current to initial scale: with CustomScale 1.5 and
        // InitialCustomScale 1.25, scaleChange is 1.2 and the heading becomes 11 × 1.2 = 13.2 pt.
        var scaleChange = CustomScale / InitialCustomScale;

        // At CustomScale 1.5 the page and its container both become floor(784 × 1.5) by floor(460
        // × 1.5) = 1176 × 690.
        Size = new Size(
            (int)Math.Floor(784F * CustomScale),
            (int)Math.Floor(460F * CustomScale)
        );

        flowLayoutPanel_container.Padding =
            new Padding((int)Math.Floor(3F * CustomScale));
        flowLayoutPanel_container.Size = new Size(
            (int)Math.Floor(784F * CustomScale),
            (int)Math.Floor(460F * CustomScale)
        );

        flowLayoutPanel_row1.Margin =
            new Padding((int)Math.Floor(3F * CustomScale));
        flowLayoutPanel_row1.Padding =
            new Padding((int)Math.Floor(16F * CustomScale));
        flowLayoutPanel_row1.Size = new Size(
            (int)Math.Floor(772F * CustomScale),
            (int)Math.Floor(72F * CustomScale)
        );

        flowLayoutPanel_row2.Margin =
            new Padding((int)Math.Floor(3F * CustomScale));
        // Row 2 has no bottom padding. Its 330-unit height holds the 310-unit drawing view plus
        // the 16-unit top padding.
        flowLayoutPanel_row2.Padding = new Padding(
            (int)Math.Floor(16F * CustomScale),
            (int)Math.Floor(16F * CustomScale),
            (int)Math.Floor(16F * CustomScale),
            0
        );
        flowLayoutPanel_row2.Size = new Size(
            (int)Math.Floor(772F * CustomScale),
            (int)Math.Floor(330F * CustomScale)
        );

        flowLayoutPanel_row3.Margin =
            new Padding((int)Math.Floor(3F * CustomScale));
        flowLayoutPanel_row3.Padding = new Padding(
            (int)Math.Floor(16F * CustomScale),
            0,
            (int)Math.Floor(16F * CustomScale),
            0
        );
        flowLayoutPanel_row3.Size = new Size(
            (int)Math.Floor(772F * CustomScale),
            (int)Math.Floor(35F * CustomScale)
        );

        // The two columns of row 3 are 370 units each, filling row 3's 772 width minus 16 of
        // padding on each side, which leaves 740.
        flowLayoutPanel_row3col1.Size = new Size(
            (int)Math.Floor(370F * CustomScale),
            (int)Math.Floor(35F * CustomScale)
        );

        flowLayoutPanel_row3col2.Size = new Size(
            (int)Math.Floor(370F * CustomScale),
            (int)Math.Floor(35F * CustomScale)
        );

        HeadingLabel.Font = new Font(
            "Segoe UI", 11F * scaleChange,
            FontStyle.Regular, GraphicsUnit.Point, 0
        );
        HeadingLabel.Margin = new Padding(
            (int)Math.Floor(3F * CustomScale),
            0,
            (int)Math.Floor(3F * CustomScale),
            0
        );

        drawableMonitorLayoutView.Size = new Size(
            (int)Math.Floor(740F * CustomScale),
            (int)Math.Floor(310F * CustomScale)
        );

        horizontalRadioButton.Font = new Font(
            "Segoe UI", 10F * scaleChange,
            FontStyle.Regular, GraphicsUnit.Point, 0
        );
        horizontalRadioButton.Margin =
            new Padding((int)Math.Floor(3F * CustomScale));
        // The custom radio buttons take the absolute scale as well as the new font.
        horizontalRadioButton.PerformCustomScale(CustomScale);

        verticalRadioButton.Font = new Font(
            "Segoe UI", 10F * scaleChange,
            FontStyle.Regular, GraphicsUnit.Point, 0
        );
        verticalRadioButton.Margin =
            new Padding((int)Math.Floor(3F * CustomScale));
        verticalRadioButton.PerformCustomScale(CustomScale);

        resetDrawingBoardButton.Font = new Font(
            "Segoe UI", 10F * scaleChange,
            FontStyle.Regular, GraphicsUnit.Point, 0
        );

        // The view is scaled last and receives both scales, after its size has been set above.
        drawableMonitorLayoutView.PerformCustomScale(
            CustomScale, InitialCustomScale
        );
    }

    /// <summary>
    /// A click on the page's own surface moves keyboard focus to the layout view.
    /// </summary>
    protected override void OnMouseClick(MouseEventArgs e)
    {
        drawableMonitorLayoutView.Focus();
    }

    private void resetDrawingBoardButton_Click(
        object sender, EventArgs e
    )
    {
        using var _ =
            MyTraceModuleInstaller.TraceEntryExit();
        // Focus returns to the view after the clear, just as it does after an orientation change.
        drawableMonitorLayoutView.Clear();
        drawableMonitorLayoutView.Focus();
    }

    private void artificialMonitorLayoutChanged(
        object sender, EventArgs e
    )
    {
        // Every layout edit in the view is reported as a page-level settings change that carries
        // no extra data.
        OnSettingsChanged(EventArgs.Empty);
    }

    private void horizontalRadioButton_CheckedChanged(
        object sender, EventArgs e
    )
    {
        using var _ =
            MyTraceModuleInstaller.TraceEntryExit();
        // CheckedChanged fires both for the button being checked and for the one being cleared.
        // Only the newly checked button acts, so the orientation is set once per switch.
        if (horizontalRadioButton.Checked)
        {
            drawableMonitorLayoutView
                .SetSplitOrientation(Orientation.Horizontal);
            drawableMonitorLayoutView.Focus();
        }
    }

    private void verticalRadioButton_CheckedChanged(
        object sender, EventArgs e
    )
    {
        using var _ =
            MyTraceModuleInstaller.TraceEntryExit();
        if (verticalRadioButton.Checked)
        {
            drawableMonitorLayoutView
                .SetSplitOrientation(Orientation.Vertical);
            drawableMonitorLayoutView.Focus();
        }
    }
}
