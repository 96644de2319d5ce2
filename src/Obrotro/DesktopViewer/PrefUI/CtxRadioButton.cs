using System;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Windows.Forms;
using Obrotro.DesktopViewer.Native;

namespace Obrotro.DesktopViewer.PrefUI;
/// <summary>
/// Custom radio button to fix the DPI issue of standard RadioButton
/// </summary>
public class CtxRadioButton : RadioButton
{
    /// <summary>
    /// The diameter of the outer circle of the radio button
    /// </summary>
    const float _CheckBorderSize = 12;

    /// <summary>
    /// The diameter of the inner circle of the radio button
    /// </summary>
    const float _CheckSize = 6f;

    /// <summary>
    /// Padding in pixels between the radio button and the text when DPI is 96
    /// </summary>
    const int _PaddingBetweenCheckAndText = 6;

    private float _CustomScale = 1.0f;

    /// <summary>
    /// Constructor
    /// </summary>
    public CtxRadioButton()
    {
        // Handle forces the window handle to be created during construction so its DPI can be
        // read; 96 DPI gives a scale of 1, 144 DPI gives 1.5.
        _CustomScale = (float)NativeMethods.GetDpiForWindow(Handle) / DpiConstants.DEFAULT_DPI_96;
    }

    /// <summary>
    /// Override the system default paint method
    /// </summary>
    protected override void OnPaint(PaintEventArgs pevent)
    {
        Graphics g = pevent.Graphics;

        // Set the drawing quality to improve the quality of the text display
        g.SmoothingMode = SmoothingMode.AntiAlias;

        // Draw outer circle
        RectangleF outerBounds = new RectangleF
        {
            X = 0.5f,
            Y = (Height - _CheckBorderSize * _CustomScale) / 2,
            Width = _CheckBorderSize * _CustomScale,
            Height = _CheckBorderSize * _CustomScale
        };

        // Draw inner circle
        RectangleF innerBounds = new RectangleF
        {
            X = outerBounds.X + (outerBounds.Width - _CheckSize * _CustomScale) / 2,
            Y = (Height - _CheckSize * _CustomScale) / 2,
            Width = _CheckSize * _CustomScale,
            Height = _CheckSize * _CustomScale
        };

        Color foreColor = Enabled ? SystemColors.ControlText : SystemColors.GrayText;

        using Pen pen = new(foreColor, 1.5f * _CustomScale);
        using SolidBrush brush = new(foreColor);

        // The whole control is repainted here, so the clear must come before the circle and text
        // are drawn.
        g.Clear(BackColor);
        g.DrawEllipse(pen, outerBounds);
        if (Checked)
        {
            g.FillEllipse(brush, innerBounds);
        }

        // Draw text right-aligned to the radio button
        Color textColor = Enabled ? ForeColor : SystemColors.GrayText;

        // Set text format, align to the left
        TextFormatFlags flags = ShowKeyboardCues ? 0 : TextFormatFlags.HidePrefix;
        // WordBreak must also be passed to the measuring call so the measured height matches the
        // drawn wrapped text.
        flags |= TextFormatFlags.WordBreak;

        // At 1.5 scale the text starts (12 + 6) * 1.5 = 27 pixels from the left, past the circle
        // and its gap.
        int horizontalTextInset = (int)((_CheckBorderSize + _PaddingBetweenCheckAndText) * _CustomScale);

        // Calculate the allowable text area
        int textWidth = Width - horizontalTextInset;
        // A height of zero leaves the height open, so MeasureText wraps at the given width and
        // reports however many lines the text needs.
        Size textSize = new(textWidth, 0);

        // Calculate the height required for drawing text
        Size renderedTextSize = TextRenderer.MeasureText(Text, Font, textSize, flags);

        // Calculate the drawing area for text vertical center alignment
        Rectangle textBounds = new()
        {
            X = horizontalTextInset,
            Y = (Height - renderedTextSize.Height) / 2,
            Width = renderedTextSize.Width,
            Height = renderedTextSize.Height
        };
        TextRenderer.DrawText(g, Text, Font, textBounds, textColor, BackColor, flags);
    }

    /// <summary>
    /// Override the system default size calculation method
    /// </summary>
    public override Size GetPreferredSize(Size proposedSize)
    {
        // Re-reads the window's DPI on every size request, so a PerformCustomScale value lasts
        // only until the next layout pass. Reading Handle here creates the window handle if it
        // does not exist yet.
        _CustomScale = (float)NativeMethods.GetDpiForWindow(Handle) / DpiConstants.DEFAULT_DPI_96;

        // Get the size of the radio button
        Size checkBoxSize = new((int)((_CheckBorderSize + _PaddingBetweenCheckAndText) * _CustomScale), (int)(_CheckBorderSize * _CustomScale));
        // Calculate the measurement width, reserving space for the radio button
        Size textSize = new(proposedSize.Width - checkBoxSize.Width, 0);
        // Calculate the required width and height
        Size renderedTextSize = TextRenderer.MeasureText(Text, Font, textSize, TextFormatFlags.WordBreak);
        // Convert to the size of the text box (increase border and padding)
        Size bounds = SizeFromClientSize(renderedTextSize);
        // The height is at least the scaled circle diameter; the extra 5 pixels are scaled too, so
        // 144 DPI adds 7 after truncation.
        return new Size(checkBoxSize.Width + bounds.Width, Math.Max(checkBoxSize.Height, bounds.Height + (int)(_CustomScale * 5)));
        // Add 5 pixels to ensure proper spacing between items in the text box
    }

    /// <summary>
    /// Sets the scale used by the next paint and repaints straight away.
    /// </summary>
    public void PerformCustomScale(float scale)
    {
        _CustomScale = scale;
        Invalidate();
    }
}
