using System.Drawing;
using System.Windows.Forms;
using Mallenom.Diagnostics.Logs;

namespace Recar2.Core.Forms
{
    /// <summary>
    /// The log window of one channel: a log view, with its tool bar, that lists the entries of the
    /// channel's Log only.
    /// </summary>
    internal sealed class VideoChannelLogForm : Form
    {
        public VideoChannelLogForm(int channelId)
        {
            ChannelId = channelId;
            var logName = VideoChannel.LogNameOf(channelId);

            LogView = new LogView
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                Location = new Point(0, 25),
                Size = new Size(610, 239),
                Filter = entry => entry.Source == logName
            };
            var toolStrip = new LogViewToolStrip { Dock = DockStyle.Top, LogView = LogView };

            ClientSize = new Size(610, 264);
            Controls.Add(toolStrip);
            Controls.Add(LogView);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Text = logName;
        }

        public int ChannelId { get; }

        internal LogView LogView { get; }
    }
}
