/*
 * Defines one immutable parameter record per recognition phase, each with a shared Defaults
 * instance, and the enums that select the phases' methods. CompositeConfiguration gives every
 * phase a ModifiableObject holder that starts from that record's Defaults, so a new configuration
 * for any preset is complete before anything is edited. Callers change a phase by replacing the
 * record its holder keeps, because positional records have init-only properties. The
 * recognition-phase view over RecogStencilAlgConfiguration is built the first time it is read.
 */
using System;
using Mallenom.ComponentModel;

namespace Recar2.Algorithms
{
    /// <summary>How motion is measured before frames go to recognition.</summary>
    public enum MotionDetectMethod
    {
        /// <summary>Not measured: every frame counts as a frame with motion.</summary>
        None,
        /// <summary>Measured on every frame.</summary>
        Code,
        /// <summary>Measured on every second frame; the other frames keep the last result.</summary>
        CodeAlt
    }

    /// <summary>
    /// In every enum here the first member is numbered 0, and every Defaults record below chooses
    /// that first member by name. A member inserted in front would make default(T) differ from the
    /// configured default.
    /// </summary>
    public enum ZoneSearchMethod { Fast, Full }

    public enum LocalizationStrategy { Classic, Neural, MultiStage }

    public enum RecognitionMethod { DefineFraming, Neural }

    public enum VehicleDetectionType { Off, OpenVino }

    public enum QuadWarpType { None, Perspective }

    public enum ConfidenceCalcType { Average, Minimum }

    public enum ImageResizing { None, Half }

    public sealed record ProcessingStrategy(LocalizationStrategy Localization, ImageResizing ImageResizing);

    public sealed record VehicleDetectionStrategy(VehicleDetectionType VehicleDetectionType);

    /// <summary>
    /// These are records, so two parameter sets with equal values compare equal. The nested
    /// strategy records also compare by value.
    /// </summary>
    public sealed record CompositeAlgorithmParameters(
        bool IsVehicleTypeClassificationEnabled,
        bool IsSpecialTransportClassificationEnabled,
        ProcessingStrategy ProcessingStrategy,
        VehicleDetectionStrategy VehicleDetectionStrategy,
        int AllowedUnrecognizedSymbolCount,
        bool UsePlateSizeSpecifiedLimitsInRecognitionStage,
        RecognitionMethod RecognitionMethod,
        bool IsInvertingColorsOnLPRNet,
        QuadWarpType QuadWarpType,
        ConfidenceCalcType ConfidenceCalcType)
    {
        /// <summary>
        /// Arguments are positional, so the order of the record's parameters decides which value
        /// lands where. Here AllowedUnrecognizedSymbolCount gets 1 and
        /// UsePlateSizeSpecifiedLimitsInRecognitionStage gets true. Swapping two parameters of the
        /// same type would silently swap their defaults.
        /// </summary>
        public static CompositeAlgorithmParameters Defaults { get; } = new(false, false,
            new ProcessingStrategy(LocalizationStrategy.Classic, ImageResizing.None), new VehicleDetectionStrategy(VehicleDetectionType.Off),
            1, true, RecognitionMethod.DefineFraming, false, QuadWarpType.None, ConfidenceCalcType.Average);
    }

    public sealed record DecisionAlgParameters(
        TimeSpan DecisionTimeout,
        double MaxProbDifference,
        double MinDecisionThreshold,
        int MinDecisionFrames,
        int MinUnrecogDecisionFrames,
        int MaxDecisionFrames,
        int MaxAllowedUnrecognizedChars,
        bool SelectBestPlateForStencilStep,
        TimeSpan MotionTimeout,
        bool MakeUnrecogDecisionByMotion,
        int FrameNumberFromDetectMotion,
        bool IsImproveBestResult,
        bool IsImproveUnrecogSymbols,
        double IntersectionThreshold,
        double ValueSymbolCoef,
        bool IsCoeffConfidenceEnabled,
        double ReductionConfidenceCoefficient)
    {
        /// <summary>
        /// Traced positionally: a 1500 ms decision timeout, at least 2 and at most 10 decision
        /// frames, 3 frames for an unrecognized decision, 1 allowed unrecognized char, a 3 s motion
        /// timeout, 5 frames from motion detection, 0.5 intersection threshold and 0.9 reduction
        /// coefficient.
        /// </summary>
        public static DecisionAlgParameters Defaults { get; } = new(TimeSpan.FromMilliseconds(1500), 0.1, 0.7, 2, 3, 10, 1, true,
            TimeSpan.FromSeconds(3), false, 5, true, true, 0.5, 1.0, false, 0.9);
    }

    public sealed record RecogStencilAlgParameters(
        int LocalizationBrightStep,
        bool FirstGoodModelOut,
        ZoneSearchMethod ZoneSearchMethod,
        int MinPlateWidth,
        int MaxPlateWidth,
        int MinPlateHeight,
        int MaxPlateHeight,
        string SymbolProperties,
        int MinAllowRecogSymbolCount,
        int MaxAllowUnrecogSymbolCount,
        double SymbolRecogMinProbability,
        double SegmKDX,
        double SegmKDY,
        bool ReplaceStencilSymbPosition,
        double ThSymbolsIntersection,
        int RecognitionBrightStep,
        bool RecognTryRecoveryPlateNeuro)
    {
        /// <summary>
        /// Traced positionally: plate width 60 to 300 and height 12 to 80, at least 6 recognized
        /// and at most 2 unrecognized symbols, 0.5 minimum symbol probability, 0.3 intersection
        /// threshold, and a brightness step of 16 for both localization and recognition.
        /// </summary>
        public static RecogStencilAlgParameters Defaults { get; } = new(16, true, ZoneSearchMethod.Fast, 60, 300, 12, 80, "",
            6, 2, 0.5, 1.0, 1.0, false, 0.3, 16, false);
    }

    public sealed record KnownPlatesAlgorithmParameters(double MinSimilarity, int MaxShift)
    {
        public static KnownPlatesAlgorithmParameters Defaults { get; } = new(0.8, 1);
    }

    /// <summary>
    /// The motion measure (see MotionDetectionAlg): a cell of the frame moves when its brightness
    /// differs from the background by more than KM (a still cell needs SpecialPointThresholdAddition
    /// more); the coefficient is the share of moving cells.
    /// </summary>
    public sealed record MotionDetectionAlgParameters(
        int KM,
        double AMotion,
        double InertiaCoefficient,
        int InertiaFramesCount,
        double AM,
        int SpecialPointThresholdAddition,
        double CoefMinThreshold,
        double CoefMaxThreshold)
    {
        /// <summary>
        /// Traced positionally: KM 12, AMotion 0.6, InertiaCoefficient 0.8 over 5 frames, AM 0.1,
        /// SpecialPointThresholdAddition 4, and thresholds 0.01 and 0.02.
        /// </summary>
        public static MotionDetectionAlgParameters Defaults { get; } = new(12, 0.6, 0.8, 5, 0.1, 4, 0.01, 0.02);
    }

    public sealed record VehicleDetectionAlgorithmParameters(
        int DetectEveryFrame,
        int MinimumDetectedFrames,
        int MaximumDetectedFrames,
        int MinimumLostFrames,
        int MaxLostFrames,
        double MinimumThresholdConfidence)
    {
        /// <summary>
        /// Traced positionally: detection on every frame, 2 to 5 detected frames, 2 to 5 lost
        /// frames, and a 0.85 minimum confidence.
        /// </summary>
        public static VehicleDetectionAlgorithmParameters Defaults { get; } = new(1, 2, 5, 2, 5, 0.85);
    }

    /// <summary>The vehicle type classifier has no parameters of its own yet.</summary>
    public sealed record VehicleTypeClassifierParameters;

    /// <summary>
    /// The configuration of the recognition phases of a process unit; the preset names the plate
    /// templates it was made for.
    /// </summary>
    public sealed partial class CompositeConfiguration
    {
        /// <summary>
        /// The preset is stored as given, null included. None of the holders depend on it; every
        /// holder starts from its record's Defaults.
        /// </summary>
        public CompositeConfiguration(string preset)
        {
            Preset = preset;
        }

        public string Preset { get; }

        /// <summary>
        /// The holders are get-only and created once per configuration, so a reference to one stays
        /// valid. Only the record inside it is replaced.
        /// </summary>
        public ModifiableObject<CompositeAlgorithmParameters> CompositeAlgorithmConfiguration { get; } = new(CompositeAlgorithmParameters.Defaults);
        public ModifiableObject<MotionDetectionAlgParameters> MotionDetectionPhaseConfiguration { get; } = new(MotionDetectionAlgParameters.Defaults);
        public ModifiableObject<VehicleDetectionAlgorithmParameters> OpenVinoVehicleDetectionAlgorithmConfiguration { get; } = new(VehicleDetectionAlgorithmParameters.Defaults);
        public ModifiableObject<DecisionAlgParameters> DecisionAlgConfiguration { get; } = new(DecisionAlgParameters.Defaults);
        public ModifiableObject<RecogStencilAlgParameters> RecogStencilAlgConfiguration { get; } = new(RecogStencilAlgParameters.Defaults);
        public ModifiableObject<KnownPlatesAlgorithmParameters> KnownPlatesAlgorithmConfiguration { get; } = new(KnownPlatesAlgorithmParameters.Defaults);
        /// <summary>
        /// The classifier record has no members, so any two instances compare equal.
        /// </summary>
        public ModifiableObject<VehicleTypeClassifierParameters> VehicleTypeClassificationPhaseConfiguration { get; } = new(new VehicleTypeClassifierParameters());
        public ConvenientAlgorithmConfiguration ConvenientAlgorithmConfiguration { get; } = new();
        /// <summary>
        /// Created on first read around the same RecogStencilAlgConfiguration holder and reused
        /// afterwards, so every reader sees one shared view.
        /// </summary>
        public PlateRecognitionPhaseConfiguration PlateRecognitionPhaseConfiguration => _plateRecognitionPhaseConfiguration ??= new(RecogStencilAlgConfiguration);
        public SpeedControlConfiguration SpeedControlConfiguration { get; } = new();
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>Lets net48 compile init-only setters (records).</summary>
    internal static class IsExternalInit
    {
    }
}
