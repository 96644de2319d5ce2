/*
 * Draws a check box by hand at a DPI-dependent scale: a square box, filled and ticked when
 * checked, with wrapping text beside it. The scale is the window's DPI divided by the default DPI
 * constant; it is read in the constructor and again in GetPreferredSize, and PerformCustomScale
 * can set it directly and repaint. OnPaint and GetPreferredSize use the same box and gap sizes, so
 * the painted layout matches the measured one.
 */
using Obrotro.DesktopViewer.Native;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using static Obrotro.DesktopViewer.Native.NativeMethods;

namespace Obrotro.DesktopViewer.PrefUI;

public class GalretiaCheckBox : CheckBox
{
    private const float _CheckBorderSize = 12;
    private const int _PaddingBetweenCheckAndText = 6;
    private float _CustomScale = 1;

    public GalretiaCheckBox()
    {
        // Reading Handle creates the window handle during construction, so GetDpiForWindow has a
        // window to query.
        _CustomScale =
            GetDpiForWindow(Handle) / (float)DpiConstants.DEFAULT_DPI_96;
    }

    protected override void OnPaint(PaintEventArgs pevent)
    {
        var g = pevent.Graphics;
        g.SmoothingMode = SmoothingMode.AntiAlias;

        // create a 12x12 box
        RectangleF r = new()
        {
            X = 0.5F,
            Y = (Height - (_CheckBorderSize * _CustomScale)) / 2,
            Width = _CheckBorderSize * _CustomScale,
            Height = _CheckBorderSize * _CustomScale
        };

        // A checked box always draws its tick in HighlightText; only the fill, Highlight or
        // GrayText, shows whether the control is enabled.
        var drawColor = Enabled
            ? Checked ? SystemColors.HighlightText : SystemColors.ControlText
            : Checked ? SystemColors.HighlightText : SystemColors.GrayText;

        var fillColor = Enabled ? SystemColors.Highlight : SystemColors.GrayText;

        using Pen pen = new(drawColor, 1.5F * _CustomScale);
        using SolidBrush brush = new(fillColor);
        g.Clear(BackColor);

        // if the CheckBox is checked, then draw a check inside the box
        if (Checked)
        {
            g.FillRectangle(brush, r);
            // The tick runs through three points at fixed fractions of the box. With an 18-wide
            // box at scale 1.5 and a left edge of 0.5, the x values are 5, 8.6 and 14.
            g.DrawLines(pen,
            [
                new PointF(r.Left + (r.Width * 0.25F), r.Top + (r.Height * 0.5F)),
                new PointF(r.Left + (r.Width * 0.45F), r.Top + (r.Height * 0.66F)),
                new PointF(r.Left + (r.Width * 0.75F), r.Top + (r.Height * 0.33F))
            ]);
        }
        else
        {
            g.DrawRectangle(pen, r.Left, r.Top, r.Width, r.Height);
        }

        // draw the text
        var color = Enabled ? ForeColor : SystemColors.GrayText;

        // if ShowKeyboardCues = false, then hide the '&'
        var flags =
            ShowKeyboardCues ? TextFormatFlags.Default : TextFormatFlags.HidePrefix;

        flags |= TextFormatFlags.WordBreak;

        // padding between checkbox and text
        var padding = (int)(
            (_CheckBorderSize + _PaddingBetweenCheckAndText)
                * _CustomScale
        );

        // what size is the text?
        Size sz = new(Width - padding, 0);
        // A height of 0 leaves the height open, so WordBreak can wrap the text into as many lines
        // as the width allows.
        Size stringSize = TextRenderer.MeasureText(Text, Font, sz, flags);

        // render the text
        Rectangle stringRect = new()
        {
            X = padding,
            Y = (Height - stringSize.Height) / 2,
            Width = stringSize.Width,
            Height = stringSize.Height
        };

        TextRenderer.DrawText(
            g, Text, Font, stringRect, color, BackColor, flags
        );
    }

    public override Size GetPreferredSize(Size proposedSize)
    {
        // Recomputed from the window DPI here, which replaces any value set through
        // PerformCustomScale.
        _CustomScale =
            GetDpiForWindow(Handle) / (float)DpiConstants.DEFAULT_DPI_96;

        Size checkSize = new(
            (int)((_CheckBorderSize + _PaddingBetweenCheckAndText) * _CustomScale),
            (int)(_CheckBorderSize * _CustomScale)
        );
        Size textSize = TextRenderer.MeasureText(
            Text, Font, new Size(proposedSize.Width - checkSize.Width, 0),
            TextFormatFlags.WordBreak
        );
        Size fullSize = SizeFromClientSize(textSize);

        // Height is the larger of the box and the bordered text plus 5 scaled pixels; at scale 1
        // with 15-pixel text this is max(12, 20) = 20.
        return new Size(
            checkSize.Width + fullSize.Width,
            Math.Max(
                checkSize.Height,
                fullSize.Height + (int)Math.Floor(5F * _CustomScale)
            )
        );
    }

    public void PerformCustomScale(float scale)
    {
        _CustomScale = scale;
        Invalidate();
    }
}
