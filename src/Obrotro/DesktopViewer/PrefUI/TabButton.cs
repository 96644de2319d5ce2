/*
 * Makes a flat, borderless tab-style button that is either dark (white text on dark grey) or light
 * (dark grey text on white). SelectButton and the mouse handlers share the _selected and _hovered
 * flags, so a selected tab stays light and an unselected one turns light only while hovered.
 */
using System;
using System.Windows.Forms;
using Obrotro.Diagnostics.Tracing;
using Drawing = System.Drawing;

namespace Obrotro.DesktopViewer.PrefUI;

public class TabButton : Button
{
    private bool _selected;
    private bool _hovered;
    private System.ComponentModel.IContainer components;

    public TabButton()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Deselecting while the pointer is still over the button keeps the light hover look instead of
    /// going dark.
    /// </summary>
    public void SelectButton(bool newState)
    {
        TraceModule<MyTraceModuleInstaller>.TraceInformation(new TC(),
            "TabButton.SelectButton: [label: {0}, selected: {1}, newState: {2}]",
            Text, _selected, newState);

        _selected = newState;
        if (newState)
        {
            ForeColor = Drawing.Color.FromArgb(51, 51, 51);
            BackColor = Drawing.Color.FromArgb(255, 255, 255);
        }
        else if (_hovered)
        {
            ForeColor = Drawing.Color.FromArgb(51, 51, 51);
            BackColor = Drawing.Color.FromArgb(255, 255, 255);
        }
        else
        {
            ForeColor = Drawing.Color.FromArgb(255, 255, 255);
            BackColor = Drawing.Color.FromArgb(51, 51, 51);
        }
    }

    private void TabButton_MouseEnter(object sender, EventArgs e)
    {
        _hovered = true;
        if (!_selected)
        {
            ForeColor = Drawing.Color.FromArgb(51, 51, 51);
            BackColor = Drawing.Color.FromArgb(255, 255, 255);
        }
    }

    /// <summary>
    /// Only unselected tabs go back to dark, so leaving a selected tab keeps it light.
    /// </summary>
    private void TabButton_MouseLeave(object sender, EventArgs e)
    {
        _hovered = false;
        if (!_selected)
        {
            ForeColor = Drawing.Color.FromArgb(255, 255, 255);
            BackColor = Drawing.Color.FromArgb(51, 51, 51);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Starts in the dark colours, which match both flags being false.
    /// </summary>
    private void InitializeComponent()
    {
        SuspendLayout();
        // 
        // TabButton
        // 
        BackColor = Drawing.Color.FromArgb(51, 51, 51);
        FlatAppearance.BorderSize = 0;
        FlatAppearance.MouseOverBackColor = Drawing.SystemColors.ControlLight;
        FlatStyle = FlatStyle.Flat;
        ForeColor = Drawing.Color.FromArgb(255, 255, 255);
        Margin = new Padding(0);
        UseVisualStyleBackColor = false;
        MouseEnter += new EventHandler(TabButton_MouseEnter);
        MouseLeave += new EventHandler(TabButton_MouseLeave);
        ResumeLayout(false);
    }
}
