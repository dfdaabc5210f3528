namespace Recar2.Core
{
    /// <summary>The recognition of a channel's frames, as far as its stage overlay shows it.</summary>
    public sealed partial class ProcessUnit
    {
        private readonly VideoChannel _channel;

        internal ProcessUnit(VideoChannel channel) => _channel = channel;

        /// <summary>Whether the channel's frames go to the plate reader now.</summary>
        public bool IsStarted => _channel.IsProcessing && !_channel.SurveillanceOnly;

        /// <summary>
        /// The furthest stage the recent frames reached: the plate reader looks for plates on every
        /// frame it gets (the stand-in never finds one).
        /// </summary>
        public ProcessUnitStage BestAverageStage => _channel.ProcessedFrames > 0 ? ProcessUnitStage.PlateSearch : ProcessUnitStage.Unknown;
    }

    public sealed partial class VideoChannel
    {
        private ProcessUnit _processUnit;

        /// <summary>The recognition of the channel's frames; only channels meant for recognition have one.</summary>
        public ProcessUnit ProcessUnit =>
            Intended == ChannelIntend.Recognize || Intended == ChannelIntend.Both ? _processUnit ?? (_processUnit = new ProcessUnit(this)) : null;

        internal bool IsProcessing => _processing;
    }
}
