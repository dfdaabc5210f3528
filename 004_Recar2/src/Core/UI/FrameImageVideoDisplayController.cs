/*
 * Connects a FrameImage to the live stream of one video channel and exposes the image's display
 * options. Setting VideoChannel or ShowVideoStream calls Resubscribe. Resubscribe drops the old
 * stream, clears the picture, and subscribes again only when video is to be shown. Each frame
 * received is handed straight to the image. Most Show options read and write the overlay widgets,
 * and disposing the image also disposes the controller.
 */
using System;
using System.Drawing;
using Mallenom;
using Mallenom.Framework;
using Mallenom.Imaging;

namespace Recar2.Core.UI
{
    /// <summary>
    /// Shows the live video of the bound channel in a <see cref="FrameImage"/> and keeps the
    /// display options of that image.
    /// </summary>
    public sealed partial class FrameImageVideoDisplayController : IVideoDisplayController, IDisposable
    {
        private readonly KernelUIConfiguration _configuration;
        private IVideoChannel _videoChannel;
        private IDisposable _subscription;
        /// <summary>
        /// Starts true, so the disabled message stays hidden until ShowVideoStream is set to false.
        /// </summary>
        private bool _showVideoStream = true;

        public FrameImageVideoDisplayController(FrameImage image, KernelUIConfiguration configuration)
        {
            Verify.Argument.IsNotNull(image, nameof(image));

            Image = image;
            _configuration = configuration;
            // Set before AttachOverlays, which copies this value to the FPS overlay.
            Image.FPSVisible = true;
            AttachOverlays();

            // A closed window disposes its images; their frames then stop being delivered.
            Image.Disposed += (sender, args) => Dispose();
            Image.MouseUp += OnImageMouseUp;
        }

        public event EventHandler VideoChannelChanged;

        public FrameImage Image { get; }

        public IVideoChannel VideoChannel
        {
            get => _videoChannel;
            set
            {
                // Setting the same channel again neither resubscribes nor raises
                // VideoChannelChanged.
                if (ReferenceEquals(_videoChannel, value)) return;
                _videoChannel = value;
                // The stream is switched before the event is raised, so listeners such as the
                // overlays find the new channel already live.
                Resubscribe();
                VideoChannelChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>While false, no video reaches the image and it stays empty.</summary>
        public bool ShowVideoStream
        {
            get => _showVideoStream;
            set
            {
                if (_showVideoStream == value) return;
                _showVideoStream = value;
                Resubscribe();
                // The message is shown only while video is off.
                VideoDisabledMessage.IsVisible = !value;
            }
        }

        public bool ShowFps
        {
            get => Image.FPSVisible;
            // The value goes through the image, and the overlays follow the image's
            // FPSVisibleChanged event.
            set => Image.FPSVisible = value;
        }

        public bool ShowChannelName { get => Overlays.VideoChannelName.IsVisible; set => Overlays.VideoChannelName.IsVisible = value; }
        public bool ShowContextMenu { get; set; }
        public bool ShowDecisionInfo { get => Overlays.DecisionInfo.IsVisible; set => Overlays.DecisionInfo.IsVisible = value; }
        public bool ShowMotionData { get => Overlays.MotionGraph.IsVisible; set => Overlays.MotionGraph.IsVisible = value; }
        public bool ShowRecognitionStage { get => Overlays.VideoChannelStatus.IsVisible; set => Overlays.VideoChannelStatus.IsVisible = value; }
        public bool ShowRecognizedNumber { get => Overlays.PlateImage.IsVisible; set => Overlays.PlateImage.IsVisible = value; }
        public bool ShowBlockedNumber { get; set; }
        public bool ShowImageContrast { get; set; }
        public Rectangle ImageContrastBounds { get; set; }
        public OverlayVisibility VideoSourceWidgetsVisibility { get => Overlays.VideoSourceWidgetsVisibility; set => Overlays.VideoSourceWidgetsVisibility = value; }

        /// <summary>No IP camera controls are shown yet, so a double click keeps its default behavior.</summary>
        public bool ShouldProcessDoubleClick(Point location) => false;

        public void Dispose()
        {
            // Clearing the field after disposing it makes a second Dispose do nothing to the
            // subscription.
            _subscription?.Dispose();
            _subscription = null;
            DetachOverlays();
        }

        private void Resubscribe()
        {
            // The old subscription ends first, so frames from the previous channel stop before the
            // new one starts.
            _subscription?.Dispose();
            _subscription = null;
            // Clears the last frame, so a stopped or changed channel does not leave a stale
            // picture.
            Image.UpdateImage(null);
            // With no channel, or with video off, the image stays empty.
            if (_showVideoStream && _videoChannel != null)
            {
                _subscription = _videoChannel.VideoStreams.Live.Subscribe(OnFrameReceived);
            }
        }

        private void OnFrameReceived(IReadOnlyReference<ImageData> frame, IMetadataProvider metadata) => Image.UpdateImage(frame);
    }
}
