using System;
using System.Drawing;
using System.Windows.Forms;
using Recar2.Controls;
using Recar2.Core.UI;

namespace Recar2.Core.Forms
{
    /// <summary>
    /// The window holding the video grid of a kernel, with the given channel in the selected slot
    /// and enough slots for all channels; the program's main window.
    /// </summary>
    internal sealed class MultiVideoForm : Form
    {
        public MultiVideoForm(Kernel kernel, KernelUIConfiguration configuration, int channelId)
        {
            Text = "Recar2";
            ClientSize = new Size(1024, 640);
            VideoControl = new MultiVideoControl(kernel, configuration, channelId) { Dock = DockStyle.Fill };
            VideoControl.GridSize = (int) Math.Ceiling(Math.Sqrt(Math.Max(1, kernel.VideoChannels.Count)));
            Controls.Add(VideoControl);
        }

        internal MultiVideoControl VideoControl { get; }
    }
}
