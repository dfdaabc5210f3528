namespace Recar2.Core
{
    /// <summary>The recognition of a channel's frames, as far as its stage overlay shows it.</summary>
    public sealed partial class ProcessUnit
    {
        private readonly VideoChannel _channel;

        internal ProcessUnit(VideoChannel channel)
        {
            _channel = channel;
            _frames = channel.VideoStreams.Transformed.Subscribe(OnFrameReceived);
        }

        /// <summary>Whether the channel's frames go to the plate reader now.</summary>
        public bool IsStarted => _channel.IsProcessing && !_channel.SurveillanceOnly;

        /// <summary>
        /// The furthest stage the recent frames reached: on a frame with motion the plate reader
        /// looks for plates (the stand-in never finds one); without motion the frame stops there.
        /// </summary>
        public ProcessUnitStage BestAverageStage =>
            _channel.ProcessedFrames == 0 ? ProcessUnitStage.Unknown : IsMotion ? ProcessUnitStage.PlateSearch : ProcessUnitStage.NoMotion;
    }

    public sealed partial class VideoChannel
    {
        private ProcessUnit _processUnit;

        /// <summary>The recognition of the channel's frames; every channel but an off-line one has one.</summary>
        public ProcessUnit ProcessUnit =>
            Intended != ChannelIntend.OffLine ? _processUnit ?? (_processUnit = new ProcessUnit(this)) : null;

        internal bool IsProcessing => _processing;
    }
}
