/*
 * Gives the recognition parameters dialog access to the six parameter groups of a channel's
 * process unit. The context takes the groups' containers from the channel's
 * ProcessUnitConfiguration and its CompositeConfiguration. GetSnapshot gathers their current
 * records into one Parameters record, and GetDefaultsSnapshot gathers each group's Defaults.
 * SetSnapshot writes a record's six members back into the containers. The Settings classes give
 * editable settings that start at the default values and carry the allowed ranges.
 */
using System;
using Mallenom.ComponentModel;
using Mallenom.Setup.Settings;
using Recar2.Algorithms;
using Recar2.Algorithms.Settings;
using static Mallenom.Verify;

namespace Recar2.Core.UI
{
    /// <summary>The pages of the recognition parameters dialog, named for their titles.</summary>
    public enum Tabs { VehicleDetectionTab }

    public sealed class ProcessUnitSettings
    {
        /// <summary>
        /// Short alias for the defaults that the settings below start from.
        /// </summary>
        private static readonly ProcessUnitParameters D = ProcessUnitParameters.Defaults;

        /// <summary>
        /// Starts at 10, with a range of 1 to 1000.
        /// </summary>
        public RangeSetting<int> FrameQueueSize { get; } = new(D.FrameQueueSize, 1, 1000);
        public Setting<bool> FrozenBlockEnabled { get; } = new(D.FrozenBlockEnabled);
        /// <summary>
        /// Starts at one minute, with a range from zero up to one second short of a day.
        /// </summary>
        public RangeSetting<TimeSpan> DecisionKeepTimeout { get; } = new(D.DecisionKeepTimeout, TimeSpan.Zero, new TimeSpan(23, 59, 59));
    }

    public sealed class DecisionHelperSettings
    {
        public Setting<bool> IgnoreMovementDirection { get; } = new(DecisionHelperParameters.Defaults.IgnoreMovementDirection);
        public Setting<bool> KnownPlateListEnabled { get; } = new(DecisionHelperParameters.Defaults.KnownPlateListEnabled);
    }

    /// <summary>
    /// The general recognition parameters of a channel's process unit, read and written as one
    /// snapshot of six parameter groups.
    /// </summary>
    public sealed class ProcessUnitConfigurationContext
    {
        private readonly ProcessUnitConfiguration _configuration;

        public ProcessUnitConfigurationContext(VideoChannel videoChannel)
        {
            Argument.IsNotNull(videoChannel, nameof(videoChannel));
            // A channel without a process unit configuration is refused, and the error names the
            // channel parameter.
            Argument.IsNotNull(videoChannel.ProcessUnitConfiguration, nameof(videoChannel));
            _configuration = videoChannel.ProcessUnitConfiguration;
            // Read once here, so a later change of the kernel's mode does not reach this context.
            IsAdvanced = videoChannel.Kernel.AdvancedMode;
        }

        public bool IsAdvanced { get; }

        /// <summary>
        /// Each source is the live container, so assigning its Parameters changes the channel's
        /// configuration directly.
        /// </summary>
        public ModifiableObject<DecisionHelperParameters> DecisionHelperParametersSource => _configuration.DecisionHelperConfiguration;
        public ModifiableObject<ProcessUnitParameters> ProcessUnitParametersSource => _configuration;
        public ModifiableObject<DecisionAlgParameters> DecisionAlgParametersSource => _configuration.CompositeConfiguration.DecisionAlgConfiguration;
        public ModifiableObject<RecogStencilAlgParameters> RecogStencilAlgParametersSource => _configuration.CompositeConfiguration.RecogStencilAlgConfiguration;
        public ModifiableObject<CompositeAlgorithmParameters> CompositeAlgParametersSource => _configuration.CompositeConfiguration.CompositeAlgorithmConfiguration;
        public ModifiableObject<KnownPlatesAlgorithmParameters> KnownPlatesAlgorithmParametersSource => _configuration.CompositeConfiguration.KnownPlatesAlgorithmConfiguration;

        /// <summary>
        /// Each call returns a new instance at default values, not bound to the current parameters.
        /// </summary>
        public DecisionAlgSettings GetDecisionAlgSettings() => new DecisionAlgSettings();
        public ProcessUnitSettings GetProcessUnitSettings() => new ProcessUnitSettings();
        public DecisionHelperSettings GetDecisionHelperSettings() => new DecisionHelperSettings();
        public KnownPlatesSettings GetKnownPlatesSettings() => new KnownPlatesSettings();

        /// <summary>
        /// The six reads are separate, so each member reflects its container at the moment it is
        /// read.
        /// </summary>
        public Parameters GetSnapshot() => new(
            DecisionHelperParametersSource.Parameters,
            ProcessUnitParametersSource.Parameters,
            DecisionAlgParametersSource.Parameters,
            RecogStencilAlgParametersSource.Parameters,
            CompositeAlgParametersSource.Parameters,
            KnownPlatesAlgorithmParametersSource.Parameters);

        public Parameters GetDefaultsSnapshot() => new(
            DecisionHelperParameters.Defaults,
            ProcessUnitParameters.Defaults,
            DecisionAlgParameters.Defaults,
            RecogStencilAlgParameters.Defaults,
            CompositeAlgorithmParameters.Defaults,
            KnownPlatesAlgorithmParameters.Defaults);

        /// <summary>
        /// Writes in the same order that GetSnapshot reads, one container at a time. Passing back
        /// an unchanged snapshot from GetSnapshot leaves every group with the record it already
        /// had.
        /// </summary>
        public void SetSnapshot(Parameters parameters)
        {
            Argument.IsNotNull(parameters, nameof(parameters));
            DecisionHelperParametersSource.Parameters = parameters.DecisionHelper;
            ProcessUnitParametersSource.Parameters = parameters.ProcessUnit;
            DecisionAlgParametersSource.Parameters = parameters.DecisionAlg;
            RecogStencilAlgParametersSource.Parameters = parameters.RecogStencilAlg;
            CompositeAlgParametersSource.Parameters = parameters.CompositeAlg;
            KnownPlatesAlgorithmParametersSource.Parameters = parameters.KnownPlatesAlgorithm;
        }

        /// <summary>
        /// As a record, two snapshots are equal when their six members are equal, so an edited
        /// snapshot can be compared with the one that was read.
        /// </summary>
        public sealed record Parameters(
            DecisionHelperParameters DecisionHelper,
            ProcessUnitParameters ProcessUnit,
            DecisionAlgParameters DecisionAlg,
            RecogStencilAlgParameters RecogStencilAlg,
            CompositeAlgorithmParameters CompositeAlg,
            KnownPlatesAlgorithmParameters KnownPlatesAlgorithm);
    }
}
