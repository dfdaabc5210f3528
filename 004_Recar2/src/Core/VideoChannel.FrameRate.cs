using System.Diagnostics;

namespace Recar2.Core
{
    public sealed partial class VideoChannel
    {
        private readonly Stopwatch _processingClock = Stopwatch.StartNew();
        private double _lastProcessed = double.NegativeInfinity;

        /// <summary>Most frames per second handed to the plate reader; null: every frame.</summary>
        public decimal? ProcessingRateLimit { get; set; }

        /// <summary>Whether a frame arriving now is processed under <see cref="ProcessingRateLimit"/>.</summary>
        private bool TakeFrameForProcessing()
        {
            var limit = ProcessingRateLimit;
            var now = _processingClock.Elapsed.TotalSeconds;
            if (limit > 0 && now - _lastProcessed < (double) (1m / limit.Value)) return false;
            _lastProcessed = now;
            return true;
        }

        public override string ToString() => ChannelName;
    }
}
