using System;
using System.Drawing;
using Mallenom.Diagnostics.Logs;
using Mallenom.Framework;
using Mallenom.Imaging;
using Mallenom.Recognition;
using Mallenom.Video;

namespace Recar2.Core
{
    /// <summary>What a channel is used for.</summary>
    public enum ChannelIntend
    {
        Capture,
        Recognize,
        Both,
        AutoTest,
        EvidenceClassifier,
        OffLine
    }

    public partial interface IVideoChannel
    {
        int Id { get; }
        string ChannelName { get; }
        ChannelIntend Intended { get; }
        IImageSource ImageSource { get; }
        VideoStreams VideoStreams { get; }
        bool SurveillanceOnly { get; set; }
        Size LastFrameSize { get; }
        ILog Log { get; }
        bool IsDisposed { get; }
    }

    /// <summary>
    /// The frame streams of a channel: Live carries the frames as they come from the source,
    /// Transformed after the preprocessing (none is configured, so it carries the same frames).
    /// </summary>
    public sealed class VideoStreams
    {
        internal ImageSourceImages LiveImages { get; } = new ImageSourceImages();
        internal ImageSourceImages TransformedImages { get; } = new ImageSourceImages();

        public IImageSourceImages Live => LiveImages;
        public IImageSourceImages Transformed => TransformedImages;
    }

    /// <summary>
    /// One camera of the kernel: it passes the source's frames to its streams, remembers the last
    /// frame size, and while processing runs (and the channel is not surveillance only) hands each
    /// frame to the plate reader.
    /// </summary>
    public sealed partial class VideoChannel : IVideoChannel, IDisposable
    {
        private readonly IDisposable _subscription;
        private readonly PlateReader _plateReader = new PlateReader();
        private readonly object _frameSync = new object();
        private volatile bool _processing;
        private Size _lastFrameSize;

        internal VideoChannel(Kernel kernel, int id, string channelName, ChannelIntend intended, IImageSource imageSource)
        {
            Kernel = kernel;
            Id = id;
            ChannelName = channelName;
            Intended = intended;
            ImageSource = imageSource;
            Log = LogManager.GetLog(LogNameOf(id));
            _subscription = imageSource?.Images.Subscribe(OnFrameReceived);
        }

        public Kernel Kernel { get; }
        public int Id { get; }
        public string ChannelName { get; }
        public ChannelIntend Intended { get; }
        public IImageSource ImageSource { get; }
        public VideoStreams VideoStreams { get; } = new VideoStreams();
        public bool SurveillanceOnly { get; set; }
        public ILog Log { get; }
        public bool IsDisposed { get; private set; }

        public Size LastFrameSize
        {
            get { lock (_frameSync) return _lastFrameSize; }
        }

        /// <summary>Frames handed to the plate reader.</summary>
        public long ProcessedFrames => _plateReader.FramesRead;

        internal void StartProcessing()
        {
            _processing = true;
            Log.Info("Processing started.");
        }

        internal void StopProcessing()
        {
            _processing = false;
            Log.Info("Processing stopped.");
        }

        private void OnFrameReceived(IReadOnlyReference<ImageData> frame, IMetadataProvider metadata)
        {
            try
            {
                lock (_frameSync)
                {
                    if (IsDisposed) return;
                    _lastFrameSize = frame.Value.Size;
                    FpsCounter.Increment();
                    if (_processing && !SurveillanceOnly && TakeFrameForProcessing())
                    {
                        _plateReader.Read(frame.Value);
                    }
                }
                VideoStreams.LiveImages.Publish(frame, metadata);
                VideoStreams.TransformedImages.Publish(Transform(frame), metadata);
            }
            catch (Exception e) when (!e.IsCritical())
            {
                // A frame that the image source hands over broken is left out, and the channel's log tells of it.
                Log.Error("A frame from the image source could not be taken.", e);
            }
        }

        public void Dispose()
        {
            lock (_frameSync)
            {
                if (IsDisposed) return;
                IsDisposed = true;
            }
            _subscription?.Dispose();
            ImageSource?.Dispose();
        }
    }
}
