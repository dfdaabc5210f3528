using System.Collections.Generic;

namespace Recar2.Core
{
    /// <summary>How far the recognition of a channel's frames got; each stage above Motion is one step nearer a decision.</summary>
    public enum ProcessUnitStage
    {
        Unknown = 0,
        NoMotion = 1,
        Motion = 2,
        PlateSearch = 3,
        PlateFound = 4,
        PlateRecognized = 5,
        Decision = 6
    }

    public static class ProcessUnitStageExtensions
    {
        private static readonly Dictionary<ProcessUnitStage, string> Names = new Dictionary<ProcessUnitStage, string>
        {
            [ProcessUnitStage.Unknown] = "Unknown",
            [ProcessUnitStage.NoMotion] = "No motion",
            [ProcessUnitStage.Motion] = "Motion",
            [ProcessUnitStage.PlateSearch] = "Plate search",
            [ProcessUnitStage.PlateFound] = "Plate found",
            [ProcessUnitStage.PlateRecognized] = "Plate recognized",
            [ProcessUnitStage.Decision] = "Decision"
        };

        /// <summary>The stage's display name.</summary>
        public static string ToLocalizedString(this ProcessUnitStage stage) =>
            Mallenom.Localization.Locale.Current.GetString("ProcessUnitStage." + stage, Names[stage]);
    }
}
