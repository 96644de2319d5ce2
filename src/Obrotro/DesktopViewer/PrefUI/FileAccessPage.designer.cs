using System.ComponentModel;
using Obrotro.Diagnostics.Tracing;
using Obrotro.Utilities;

namespace Obrotro.DesktopViewer.PrefUI;

[TraceModule("IcaClient_DesktopViewer_PrefUI_Lib", "596EDEC0-5BD7-474D-877A-D3FCA751399C", AolProviders.PrefUI_Lib)]
internal sealed class MyTraceModuleInstaller : TraceModuleInstaller
{
    public MyTraceModuleInstaller()
    {
    }
}

internal sealed class Log : TraceModule<MyTraceModuleInstaller>
{
}

partial class FileAccessPage
{
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        using var perfScope = Log.TraceEntryExit();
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

    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(FileAccessPage));
        this.HeadingLabel = new System.Windows.Forms.Label();
        this.buttonReadWrite = new Obrotro.DesktopViewer.PrefUI.CtxRadioButton();
        this.buttonReadOnly = new Obrotro.DesktopViewer.PrefUI.CtxRadioButton();
        this.buttonNoAccess = new Obrotro.DesktopViewer.PrefUI.CtxRadioButton();
        this.buttonPrompt = new Obrotro.DesktopViewer.PrefUI.CtxRadioButton();
        this.flowLayoutPanel_container = new System.Windows.Forms.FlowLayoutPanel();
        this.flowLayoutPanel_row1 = new System.Windows.Forms.FlowLayoutPanel();
        this.flowLayoutPanel_row2 = new System.Windows.Forms.FlowLayoutPanel();
        this.label_row2col1 = new System.Windows.Forms.Label();
        this.flowLayoutPanel_row2sub = new System.Windows.Forms.FlowLayoutPanel();
        this.flowLayoutPanel_container.SuspendLayout();
        this.flowLayoutPanel_row1.SuspendLayout();
        this.flowLayoutPanel_row2.SuspendLayout();
        this.flowLayoutPanel_row2sub.SuspendLayout();
        this.SuspendLayout();

        resources.ApplyResources(this.HeadingLabel, "HeadingLabel");
        this.HeadingLabel.ForeColor = System.Drawing.SystemColors.GrayText;
        this.HeadingLabel.Name = "HeadingLabel";
        resources.ApplyResources(this.buttonReadWrite, "buttonReadWrite");
        this.buttonReadWrite.ForeColor = System.Drawing.SystemColors.ControlText;
        this.buttonReadWrite.Name = "buttonReadWrite";
        this.buttonReadWrite.TabStop = true;
        this.buttonReadWrite.UseVisualStyleBackColor = true;
        this.buttonReadWrite.CheckedChanged += new System.EventHandler(this.buttonSelected);
        resources.ApplyResources(this.buttonReadOnly, "buttonReadOnly");
        this.buttonReadOnly.ForeColor = System.Drawing.SystemColors.ControlText;
        this.buttonReadOnly.Name = "buttonReadOnly";
        this.buttonReadOnly.TabStop = true;
        this.buttonReadOnly.UseVisualStyleBackColor = true;
        this.buttonReadOnly.CheckedChanged += new System.EventHandler(this.buttonSelected);
        resources.ApplyResources(this.buttonNoAccess, "buttonNoAccess");
        this.buttonNoAccess.ForeColor = System.Drawing.SystemColors.ControlText;
        this.buttonNoAccess.Name = "buttonNoAccess";
        this.buttonNoAccess.TabStop = true;
        this.buttonNoAccess.UseVisualStyleBackColor = true;
        this.buttonNoAccess.CheckedChanged += new System.EventHandler(this.buttonSelected);
        resources.ApplyResources(this.buttonPrompt, "buttonPrompt");
        this.buttonPrompt.ForeColor = System.Drawing.SystemColors.ControlText;
        this.buttonPrompt.Name = "buttonPrompt";
        this.buttonPrompt.TabStop = true;
        this.buttonPrompt.UseVisualStyleBackColor = true;
        this.buttonPrompt.CheckedChanged += new System.EventHandler(this.buttonSelected);
        this.flowLayoutPanel_container.Controls.Add(this.flowLayoutPanel_row1);
        this.flowLayoutPanel_container.Controls.Add(this.flowLayoutPanel_row2);
        resources.ApplyResources(this.flowLayoutPanel_container, "flowLayoutPanel_container");
        this.flowLayoutPanel_container.Name = "flowLayoutPanel_container";
        resources.ApplyResources(this.flowLayoutPanel_row1, "flowLayoutPanel_row1");
        this.flowLayoutPanel_row1.Controls.Add(this.HeadingLabel);
        this.flowLayoutPanel_row1.Name = "flowLayoutPanel_row1";
        resources.ApplyResources(this.flowLayoutPanel_row2, "flowLayoutPanel_row2");
        this.flowLayoutPanel_row2.Controls.Add(this.label_row2col1);
        this.flowLayoutPanel_row2.Controls.Add(this.flowLayoutPanel_row2sub);
        this.flowLayoutPanel_row2.Name = "flowLayoutPanel_row2";
        resources.ApplyResources(this.label_row2col1, "label_row2col1");
        this.label_row2col1.Name = "label_row2col1";
        resources.ApplyResources(this.flowLayoutPanel_row2sub, "flowLayoutPanel_row2sub");
        this.flowLayoutPanel_row2sub.Controls.Add(this.buttonReadWrite);
        this.flowLayoutPanel_row2sub.Controls.Add(this.buttonReadOnly);
        this.flowLayoutPanel_row2sub.Controls.Add(this.buttonNoAccess);
        this.flowLayoutPanel_row2sub.Controls.Add(this.buttonPrompt);
        this.flowLayoutPanel_row2sub.Name = "flowLayoutPanel_row2sub";

        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackColor = System.Drawing.SystemColors.Window;
        this.Controls.Add(this.flowLayoutPanel_container);
        this.Name = "FileAccessPage";
        this.flowLayoutPanel_container.ResumeLayout(false);
        this.flowLayoutPanel_container.PerformLayout();
        this.flowLayoutPanel_row1.ResumeLayout(false);
        this.flowLayoutPanel_row1.PerformLayout();
        this.flowLayoutPanel_row2.ResumeLayout(false);
        this.flowLayoutPanel_row2.PerformLayout();
        this.flowLayoutPanel_row2sub.ResumeLayout(false);
        this.flowLayoutPanel_row2sub.PerformLayout();
        this.ResumeLayout(false);
    }

    #region Windows Form Designer generated code
    private System.Windows.Forms.Label HeadingLabel;
    private CtxRadioButton buttonPrompt;
    private CtxRadioButton buttonReadOnly;
    private CtxRadioButton buttonNoAccess;
    private CtxRadioButton buttonReadWrite;
    private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel_container;
    private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel_row1;
    private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel_row2;
    private System.Windows.Forms.Label label_row2col1;
    private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel_row2sub;
    #endregion
}
