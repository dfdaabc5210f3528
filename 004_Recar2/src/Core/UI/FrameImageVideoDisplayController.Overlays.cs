/*
 * Builds the widget tree that is drawn over the FrameImage and keeps it in step with the
 * controller. AttachOverlays runs from the constructor: it places the disabled-video message and
 * the overlays under one root widget, and subscribes to the image's FPS visibility and to the
 * controller's channel changes. DetachOverlays runs from Dispose, undoes all of this, and does so
 * only once.
 */
using System;
using Mallenom.Widgets;
using Recar2.Controllers.Widgets;

namespace Recar2.Core.UI
{
    /// <summary>
    /// The overlays of the image: the channel's name, frame rate, status and recognition stage
    /// over the video, or the "video disabled" message in its place; the Show... options toggle them.
    /// </summary>
    public sealed partial class FrameImageVideoDisplayController
    {
        internal VideoOverlaysWidget Overlays { get; } = new VideoOverlaysWidget();

        internal VideoDisabledMessageWidget VideoDisabledMessage { get; } = new VideoDisabledMessageWidget
        {
            Layout = new WidgetLayout { Dock = System.Windows.Forms.DockStyle.Fill },
            Text = "Video display is disabled",
            IsVisible = false
        };

        private void AttachOverlays()
        {
            // Decision info and the motion graph start hidden until their Show options turn them
            // on.
            Overlays.DecisionInfo.IsVisible = false;
            Overlays.MotionGraph.IsVisible = false;
            // Copies the image's current FPS setting, which the constructor has already set to
            // true.
            Overlays.Fps.IsVisible = Image.FPSVisible;
            Image.FPSVisibleChanged += OnFpsVisibleChanged;
            VideoChannelChanged += OnVideoChannelChanged;

            var root = new Widget();
            root.Children.Add(VideoDisabledMessage);
            root.Children.Add(Overlays);
            Image.Widget = root;
        }

        private void DetachOverlays()
        {
            // A second Dispose, whether from the image's Disposed event or a direct call, finds
            // the overlays already disposed and returns.
            if (Overlays.IsDisposed) return;
            Image.FPSVisibleChanged -= OnFpsVisibleChanged;
            VideoChannelChanged -= OnVideoChannelChanged;
            // A disposed image is left alone; only a live image has its widget cleared.
            if (!Image.IsDisposed) Image.Widget = null;
            Overlays.Dispose();
        }

        private void OnFpsVisibleChanged(object sender, EventArgs e) => Overlays.Fps.IsVisible = Image.FPSVisible;

        private void OnVideoChannelChanged(object sender, EventArgs e) => Overlays.VideoChannel = VideoChannel;
    }
}
