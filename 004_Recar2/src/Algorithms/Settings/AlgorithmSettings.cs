/*
 * Provides editable setting groups for the motion, vehicle detection, decision and known-plate
 * parameters. Each setting starts at the record default and carries the limits passed to
 * RangeSetting. The motion and vehicle groups keep the last record passed to Fetch and build
 * GetSnapshot from it with a with-expression. Fields that are not edited here therefore keep their
 * fetched values, or the Defaults values if Fetch was never called. The decision and known-plate
 * groups only supply defaults and limits.
 */
using System;
using Mallenom.Setup.Settings;

namespace Recar2.Algorithms.Settings
{
    /// <summary>The edited motion thresholds; the other motion parameters pass through unchanged.</summary>
    public sealed class MotionDetectionAlgSettings
    {
        /// <summary>
        /// Starting from Defaults lets GetSnapshot work before the first Fetch.
        /// </summary>
        private MotionDetectionAlgParameters _parameters = MotionDetectionAlgParameters.Defaults;

        public RangeSetting<double> CoefMinThreshold { get; } = new(MotionDetectionAlgParameters.Defaults.CoefMinThreshold, 0, 1);
        public RangeSetting<double> CoefMaxThreshold { get; } = new(MotionDetectionAlgParameters.Defaults.CoefMaxThreshold, 0, 1);

        public void Fetch(MotionDetectionAlgParameters parameters)
        {
            // Null is refused before any setting changes, so a failed Fetch leaves the group as it
            // was.
            _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
            CoefMinThreshold.Value = parameters.CoefMinThreshold;
            CoefMaxThreshold.Value = parameters.CoefMaxThreshold;
        }

        /// <summary>
        /// Example: Fetch a record with KM 20 and CoefMinThreshold 0.05, then set CoefMinThreshold
        /// to 0.03. The snapshot carries KM 20 and CoefMinThreshold 0.03. The record held in the
        /// group is not changed.
        /// </summary>
        public MotionDetectionAlgParameters GetSnapshot() =>
            _parameters with { CoefMinThreshold = CoefMinThreshold.Value, CoefMaxThreshold = CoefMaxThreshold.Value };
    }

    public sealed class VehicleDetectionAlgorithmSettings
    {
        /// <summary>
        /// D is the Defaults record. It gives each setting its initial value and is the stored
        /// record until Fetch.
        /// </summary>
        private static readonly VehicleDetectionAlgorithmParameters D = VehicleDetectionAlgorithmParameters.Defaults;
        private VehicleDetectionAlgorithmParameters _parameters = D;

        public RangeSetting<int> DetectEveryFrame { get; } = new(D.DetectEveryFrame, 1, 100);
        public RangeSetting<int> MinimumDetectedFrames { get; } = new(D.MinimumDetectedFrames, 1, 100);
        public RangeSetting<int> MaximumDetectedFrames { get; } = new(D.MaximumDetectedFrames, 1, 100);
        public RangeSetting<int> MinimumLostFrames { get; } = new(D.MinimumLostFrames, 1, 100);
        public RangeSetting<int> MaxLostFrames { get; } = new(D.MaxLostFrames, 1, 100);
        /// <summary>
        /// Unlike the frame counts, which start at 1, the confidence floor is 0.1, and its default
        /// of 0.85 lies inside that range.
        /// </summary>
        public RangeSetting<double> MinimumThresholdConfidence { get; } = new(D.MinimumThresholdConfidence, 0.1, 1);

        public void Fetch(VehicleDetectionAlgorithmParameters parameters)
        {
            _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
            DetectEveryFrame.Value = parameters.DetectEveryFrame;
            MinimumDetectedFrames.Value = parameters.MinimumDetectedFrames;
            MaximumDetectedFrames.Value = parameters.MaximumDetectedFrames;
            MinimumLostFrames.Value = parameters.MinimumLostFrames;
            MaxLostFrames.Value = parameters.MaxLostFrames;
            MinimumThresholdConfidence.Value = parameters.MinimumThresholdConfidence;
        }

        /// <summary>
        /// All six edited values replace the stored ones. The with-expression copies the record, so
        /// the fetched instance itself stays unchanged.
        /// </summary>
        public VehicleDetectionAlgorithmParameters GetSnapshot() => _parameters with
        {
            DetectEveryFrame = DetectEveryFrame.Value,
            MinimumDetectedFrames = MinimumDetectedFrames.Value,
            MaximumDetectedFrames = MaximumDetectedFrames.Value,
            MinimumLostFrames = MinimumLostFrames.Value,
            MaxLostFrames = MaxLostFrames.Value,
            MinimumThresholdConfidence = MinimumThresholdConfidence.Value
        };
    }

    /// <summary>Defaults and limits of the decision parameters.</summary>
    public sealed class DecisionAlgSettings
    {
        private static readonly DecisionAlgParameters D = DecisionAlgParameters.Defaults;

        /// <summary>
        /// Both timeouts may be zero. The decision timeout is capped at one minute and the motion
        /// timeout at ten minutes.
        /// </summary>
        public RangeSetting<TimeSpan> DecisionTimeout { get; } = new(D.DecisionTimeout, TimeSpan.Zero, TimeSpan.FromMinutes(1));
        public RangeSetting<TimeSpan> MotionTimeout { get; } = new(D.MotionTimeout, TimeSpan.Zero, TimeSpan.FromMinutes(10));
        public RangeSetting<int> MinDecisionFrames { get; } = new(D.MinDecisionFrames, 1, 100);
        public RangeSetting<int> MaxDecisionFrames { get; } = new(D.MaxDecisionFrames, 1, 1000);
        public RangeSetting<int> FrameNumberFromDetectMotion { get; } = new(D.FrameNumberFromDetectMotion, 1, 1000);
        /// <summary>
        /// This is the only count here whose lower limit is 0 rather than 1.
        /// </summary>
        public RangeSetting<int> MaxAllowedUnrecognizedChars { get; } = new(D.MaxAllowedUnrecognizedChars, 0, 10);
        public RangeSetting<int> MinUnrecogDecisionFrames { get; } = new(D.MinUnrecogDecisionFrames, 1, 100);
        public RangeSetting<double> MaxProbDifference { get; } = new(D.MaxProbDifference, 0, 1);
        public Setting<bool> MakeUnrecogDecisionByMotion { get; } = new(D.MakeUnrecogDecisionByMotion);
    }

    public sealed class KnownPlatesSettings
    {
        public RangeSetting<double> MinSimilarity { get; } = new(KnownPlatesAlgorithmParameters.Defaults.MinSimilarity, 0, 1);
    }
}
