using System.ComponentModel;
using System.Windows.Forms;

namespace Recar2.UI;

/// <summary>
/// This tool window shows a log view. The toolbar is docked at the top and drives the view through
/// its LogView property.
/// </summary>
internal sealed class LogForm : Form
{
    private IContainer components;
    private Mallenom.Diagnostics.Logs.LogView logView1;
    private Mallenom.Diagnostics.Logs.LogViewToolStrip logViewToolStrip1;

    public LogForm()
    {
        InitializeComponent();
    }

    /// <summary>The log window of one channel: it lists the entries of the channel's Log only.</summary>
    public LogForm(int channelId) : this()
    {
        var logName = Core.VideoChannel.LogNameOf(channelId);
        logView1.Filter = entry => entry.Source == logName;
        Text = logName;
    }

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

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        logView1 = new Mallenom.Diagnostics.Logs.LogView();
        logViewToolStrip1 = new Mallenom.Diagnostics.Logs.LogViewToolStrip();
        SuspendLayout();
        // 
        // logView1
        // 
        logView1.AccessibleRole = AccessibleRole.List;
        logView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        logView1.CausesValidation = false;
        logView1.Location = new System.Drawing.Point(0, 31);
        logView1.MinimumSize = new System.Drawing.Size(50, 17);
        logView1.Name = "logView1";
        logView1.Size = new System.Drawing.Size(610, 233);
        logView1.TabIndex = 0;
        // 
        // logViewToolStrip1
        // 
        logViewToolStrip1.Dock = DockStyle.Top;
        logViewToolStrip1.Location = new System.Drawing.Point(0, 0);
        logViewToolStrip1.LogView = logView1;
        logViewToolStrip1.MaximumSize = new System.Drawing.Size(1920, 25);
        logViewToolStrip1.MinimumSize = new System.Drawing.Size(0, 25);
        logViewToolStrip1.Name = "logViewToolStrip1";
        logViewToolStrip1.Size = new System.Drawing.Size(610, 25);
        logViewToolStrip1.TabIndex = 1;
        // 
        // LogForm
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new System.Drawing.Size(610, 264);
        Controls.Add(logViewToolStrip1);
        Controls.Add(logView1);
        FormBorderStyle = FormBorderStyle.SizableToolWindow;
		Text = "Лог";
        Name = "LogForm";
        ResumeLayout(false);
    }
    #endregion
}
