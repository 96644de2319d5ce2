using System.Drawing;
using System.Windows.Forms;

namespace Obrotro.DesktopViewer.PrefUI;

partial class ArtificialMonitorLayoutPage
{
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    private bool _disposed = false;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        using var _ =
            MyTraceModuleInstaller.TraceEntryExit();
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

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        var resources = new System.ComponentModel.ComponentResourceManager(
            typeof(ArtificialMonitorLayoutPage)
        );
        HeadingLabel = new Label();
        drawableMonitorLayoutView = new DrawableArtificialMonitorLayoutView();
        flowLayoutPanel_container = new FlowLayoutPanel();
        flowLayoutPanel_row1 = new FlowLayoutPanel();
        flowLayoutPanel_row2 = new FlowLayoutPanel();
        flowLayoutPanel_row3 = new FlowLayoutPanel();
        flowLayoutPanel_row3col1 = new FlowLayoutPanel();
        horizontalRadioButton = new CtxRadioButton();
        verticalRadioButton = new CtxRadioButton();
        flowLayoutPanel_row3col2 = new FlowLayoutPanel();
        resetDrawingBoardButton = new Button();
        flowLayoutPanel_container.SuspendLayout();
        flowLayoutPanel_row1.SuspendLayout();
        flowLayoutPanel_row2.SuspendLayout();
        flowLayoutPanel_row3.SuspendLayout();
        flowLayoutPanel_row3col1.SuspendLayout();
        flowLayoutPanel_row3col2.SuspendLayout();
        SuspendLayout();
        // 
        // HeadingLabel
        // 
        resources.ApplyResources(HeadingLabel, "HeadingLabel");
        HeadingLabel.ForeColor = SystemColors.GrayText;
        HeadingLabel.Name = "HeadingLabel";
        // 
        // drawableMonitorLayoutView
        // 
        drawableMonitorLayoutView.BackColor = SystemColors.Control;
        resources.ApplyResources(drawableMonitorLayoutView, "drawableMonitorLayoutView");
        drawableMonitorLayoutView.Name = "drawableMonitorLayoutView";
        drawableMonitorLayoutView.ArtificialMonitorLayoutChanged += artificialMonitorLayoutChanged;
        // 
        // flowLayoutPanel_container
        // 
        flowLayoutPanel_container.Controls.Add(flowLayoutPanel_row1);
        flowLayoutPanel_container.Controls.Add(flowLayoutPanel_row2);
        flowLayoutPanel_container.Controls.Add(flowLayoutPanel_row3);
        resources.ApplyResources(flowLayoutPanel_container, "flowLayoutPanel_container");
        flowLayoutPanel_container.Name = "flowLayoutPanel_container";
        // 
        // flowLayoutPanel_row1
        // 
        flowLayoutPanel_row1.Controls.Add(HeadingLabel);
        resources.ApplyResources(flowLayoutPanel_row1, "flowLayoutPanel_row1");
        flowLayoutPanel_row1.Name = "flowLayoutPanel_row1";
        // 
        // flowLayoutPanel_row2
        // 
        flowLayoutPanel_row2.Controls.Add(drawableMonitorLayoutView);
        resources.ApplyResources(flowLayoutPanel_row2, "flowLayoutPanel_row2");
        flowLayoutPanel_row2.Name = "flowLayoutPanel_row2";
        // 
        // flowLayoutPanel_row3
        // 
        flowLayoutPanel_row3.Controls.Add(flowLayoutPanel_row3col1);
        flowLayoutPanel_row3.Controls.Add(flowLayoutPanel_row3col2);
        resources.ApplyResources(flowLayoutPanel_row3, "flowLayoutPanel_row3");
        flowLayoutPanel_row3.Name = "flowLayoutPanel_row3";
        // 
        // flowLayoutPanel_row3col1
        // 
        flowLayoutPanel_row3col1.Controls.Add(horizontalRadioButton);
        flowLayoutPanel_row3col1.Controls.Add(verticalRadioButton);
        resources.ApplyResources(flowLayoutPanel_row3col1, "flowLayoutPanel_row3col1");
        flowLayoutPanel_row3col1.Name = "flowLayoutPanel_row3col1";
        // 
        // horizontalRadioButton
        // 
        resources.ApplyResources(horizontalRadioButton, "horizontalRadioButton");
        horizontalRadioButton.Checked = true;
        horizontalRadioButton.Name = "horizontalRadioButton";
        horizontalRadioButton.TabStop = true;
        horizontalRadioButton.UseVisualStyleBackColor = true;
        horizontalRadioButton.CheckedChanged += horizontalRadioButton_CheckedChanged;
        // 
        // verticalRadioButton
        // 
        resources.ApplyResources(verticalRadioButton, "verticalRadioButton");
        verticalRadioButton.Name = "verticalRadioButton";
        verticalRadioButton.UseVisualStyleBackColor = true;
        verticalRadioButton.CheckedChanged += verticalRadioButton_CheckedChanged;
        // 
        // flowLayoutPanel_row3col2
        // 
        flowLayoutPanel_row3col2.Controls.Add(resetDrawingBoardButton);
        resources.ApplyResources(flowLayoutPanel_row3col2, "flowLayoutPanel_row3col2");
        flowLayoutPanel_row3col2.Name = "flowLayoutPanel_row3col2";
        // 
        // resetDrawingBoardButton
        // 
        resources.ApplyResources(resetDrawingBoardButton, "resetDrawingBoardButton");
        resetDrawingBoardButton.Name = "resetDrawingBoardButton";
        resetDrawingBoardButton.UseVisualStyleBackColor = true;
        resetDrawingBoardButton.Click += resetDrawingBoardButton_Click;
        // 
        // ArtificialMonitorLayoutPage
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        BackColor = SystemColors.Window;
        Controls.Add(flowLayoutPanel_container);
        Name = "ArtificialMonitorLayoutPage";
        flowLayoutPanel_container.ResumeLayout(false);
        flowLayoutPanel_row1.ResumeLayout(false);
        flowLayoutPanel_row1.PerformLayout();
        flowLayoutPanel_row2.ResumeLayout(false);
        flowLayoutPanel_row3.ResumeLayout(false);
        flowLayoutPanel_row3col1.ResumeLayout(false);
        flowLayoutPanel_row3col1.PerformLayout();
        flowLayoutPanel_row3col2.ResumeLayout(false);
        flowLayoutPanel_row3col2.PerformLayout();
        ResumeLayout(false);
    }

    #endregion

    private Label HeadingLabel;
    private DrawableArtificialMonitorLayoutView drawableMonitorLayoutView;
    private FlowLayoutPanel flowLayoutPanel_container;
    private FlowLayoutPanel flowLayoutPanel_row1;
    private FlowLayoutPanel flowLayoutPanel_row2;
    private FlowLayoutPanel flowLayoutPanel_row3;
    private FlowLayoutPanel flowLayoutPanel_row3col1;
    private CtxRadioButton horizontalRadioButton;
    private FlowLayoutPanel flowLayoutPanel_row3col2;
    private Button resetDrawingBoardButton;
    private CtxRadioButton verticalRadioButton;
}
