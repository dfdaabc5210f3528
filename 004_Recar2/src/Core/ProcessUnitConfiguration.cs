/*
 * Keeps a process unit's settings as immutable records, each with a Defaults instance, together
 * with the containers that hold the current record of each group. ProcessUnitConfiguration is
 * itself the container of ProcessUnitParameters. It also owns the decision helper and parking
 * monitoring containers, plus a CompositeConfiguration made for the default preset.
 * ParkingMonitoringAlgorithmSettings lets four range settings be edited: Fetch loads them from a
 * record, and GetSnapshot builds a new record from their values.
 */
using System;
using Mallenom.ComponentModel;
using Mallenom.Setup.Settings;
using Recar2.Algorithms;

namespace Recar2.Core
{
    /// <summary>Which earlier decision blocks a new one.</summary>
    public enum BlockByPrevDecisionMode { Off, SamePlate, AnyPlate }

    public sealed record ProcessUnitParameters(
        MotionDetectMethod MotionDetectMethod,
        TimeSpan DecisionKeepTimeout,
        int FrameQueueSize,
        bool IsCopyImagesInMotionsFrames,
        BlockByPrevDecisionMode BlockByPrevDecisionMode,
        bool BlockUp,
        bool BlockDown,
        bool BlockUndefined,
        bool FrozenBlockEnabled,
        int FrozenCounter,
        double FrozenPlateZoneIntersection)
    {
        /// <summary>
        /// Motion detection by code, a one-minute decision keep timeout and a queue of 10 frames.
        /// Image copying is off, blocking is by SamePlate, and the three direction blocks and the
        /// frozen block are off. The frozen counter is 25 and the intersection is 0.8.
        /// </summary>
        public static ProcessUnitParameters Defaults { get; } = new(MotionDetectMethod.Code, TimeSpan.FromMinutes(1), 10, false,
            BlockByPrevDecisionMode.SamePlate, false, false, false, false, 25, 0.8);
    }

    public sealed record DecisionHelperParameters(bool IgnoreMovementDirection, int DecisionHistoryLength, bool KnownPlateListEnabled)
    {
        public static DecisionHelperParameters Defaults { get; } = new(false, 10, false);
    }

    /// <summary>When a vehicle counts as having entered or left a parking place.</summary>
    public sealed record ParkingMonitoringAlgorithmParameters(int FramesForEntry, int FramesWithPlateForEntry, int FramesForExit, int FramesWithoutPlateForExit)
    {
        public static ParkingMonitoringAlgorithmParameters Defaults { get; } = new(10, 5, 10, 8);
    }

    public sealed class ParkingMonitoringAlgorithmSettings
    {
        /// <summary>
        /// The last fetched record, which GetSnapshot copies together with the edited values.
        /// </summary>
        private ParkingMonitoringAlgorithmParameters _parameters = ParkingMonitoringAlgorithmParameters.Defaults;

        /// <summary>
        /// Each setting starts at its record default, with a range of 1 to 1000.
        /// </summary>
        public RangeSetting<int> FramesForEntry { get; } = new(10, 1, 1000);
        public RangeSetting<int> FramesWithPlateForEntry { get; } = new(5, 1, 1000);
        public RangeSetting<int> FramesForExit { get; } = new(10, 1, 1000);
        public RangeSetting<int> FramesWithoutPlateForExit { get; } = new(8, 1, 1000);

        public void Fetch(ParkingMonitoringAlgorithmParameters parameters)
        {
            // The whole record is kept before its fields are copied into the settings.
            _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
            FramesForEntry.Value = parameters.FramesForEntry;
            FramesWithPlateForEntry.Value = parameters.FramesWithPlateForEntry;
            FramesForExit.Value = parameters.FramesForExit;
            FramesWithoutPlateForExit.Value = parameters.FramesWithoutPlateForExit;
        }

        /// <summary>
        /// The with expression makes a new record and leaves the fetched one unchanged. The record
        /// has only these four members, so the result depends only on the settings' current values.
        /// </summary>
        public ParkingMonitoringAlgorithmParameters GetSnapshot() => _parameters with
        {
            FramesForEntry = FramesForEntry.Value,
            FramesWithPlateForEntry = FramesWithPlateForEntry.Value,
            FramesForExit = FramesForExit.Value,
            FramesWithoutPlateForExit = FramesWithoutPlateForExit.Value
        };
    }

    /// <summary>Everything a process unit is configured with; its own parameters are Parameters.</summary>
    public sealed class ProcessUnitConfiguration : ModifiableObject<ProcessUnitParameters>
    {
        /// <summary>
        /// The base container starts from the default parameters.
        /// </summary>
        public ProcessUnitConfiguration() : base(ProcessUnitParameters.Defaults)
        {
            // DefaultPreset is read here, so the composite configuration is always made for
            // "Default".
            CompositeConfiguration = new CompositeConfiguration(DefaultPreset);
        }

        /// <summary>The plate templates a new composite configuration is made for.</summary>
        public string DefaultPreset => "Default";

        /// <summary>
        /// Returns the shared default record rather than a copy; its members are init-only, so
        /// sharing it cannot change it.
        /// </summary>
        public ProcessUnitParameters Defaults => ProcessUnitParameters.Defaults;

        public CompositeConfiguration CompositeConfiguration { get; }

        /// <summary>
        /// These are separate containers, so each group's record is replaced independently of the
        /// others.
        /// </summary>
        public ModifiableObject<DecisionHelperParameters> DecisionHelperConfiguration { get; } = new(DecisionHelperParameters.Defaults);

        public ModifiableObject<ParkingMonitoringAlgorithmParameters> ParkingMonitoringAlgorithmConfiguration { get; } = new(ParkingMonitoringAlgorithmParameters.Defaults);
    }
}
