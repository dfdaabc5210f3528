using System.Windows.Forms;
using Recar2.Controls;

namespace Recar2.Core.UI
{
    public sealed partial class FrameImageVideoDisplayController
    {
        private VideoChannelMenu _menu;

        /// <summary>The channel's context menu, made on the first right click.</summary>
        internal VideoChannelMenu Menu => _menu;

        /// <summary>A right click shows the channel's context menu where the mouse is, if this controller offers one.</summary>
        private void OnImageMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right || !ShowContextMenu || Image.IsDisposed) return;
            if (_menu == null)
            {
                _menu = new VideoChannelMenu(this, _configuration);
                Image.Disposed += (s, args) => _menu.Dispose();
            }
            _menu.Show(Image, e.Location);
        }
    }
}
