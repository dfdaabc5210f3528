/*
 * Wraps a library FpsWidget that fills this widget and shows the frame rate of the attached video
 * channel. Font and Background pass straight through to the inner widget. Attaching or detaching a
 * channel connects the inner widget to that channel's FPS counter or disconnects it.
 */
using Mallenom;
using Mallenom.Framework;
using Mallenom.GdiPlus;
using Mallenom.Imaging;
using Mallenom.Imaging.Widgets;
using Mallenom.OpenGL;
using Mallenom.Widgets;
using Recar2.Core;
using System.Drawing;

namespace Recar2.Controllers.Widgets
{
    /// <summary>
    ///     Displays the FPS of the video channel.
    /// </summary>
    internal class VideoChannelFpsWidget : VideoChannelWidgetBase
    {
        public VideoChannelFpsWidget()
        {
            // Docking with Fill makes the inner widget follow this widget's DPI-scaled 45 by 20
            // size.
            _fpsWidget = new FpsWidget
            {
                Layout = new WidgetLayout {Dock = System.Windows.Forms.DockStyle.Fill},
                Parent = this
            };

            Size = new Size(45, 20).Rescale(DpiConverter.DefaultToCurrent);
            HandlesMouseEvents = false;
        }

        public Font Font
        {
            get => _fpsWidget.Font;
            set => _fpsWidget.Font = value;
        }

        public Color Background
        {
            get => _fpsWidget.Background;
            set => _fpsWidget.Background = value;
        }

        protected override void AttachToVideoChannel(IVideoChannel videoChannel)
        {
            // The cast throws for any IVideoChannel that is not a concrete VideoChannel.
            _fpsWidget.FpsCounter = ((VideoChannel) videoChannel).FpsCounter;

            base.AttachToVideoChannel(videoChannel);
        }

        protected override void DetachFromVideoChannel(IVideoChannel videoChannel)
        {
            // Clearing the counter stops the inner widget from reading a channel that is no longer
            // attached.
            _fpsWidget.FpsCounter = null;

            base.DetachFromVideoChannel(videoChannel);
        }

        #region State

        private FpsWidget _fpsWidget;

        #endregion
    }
}
