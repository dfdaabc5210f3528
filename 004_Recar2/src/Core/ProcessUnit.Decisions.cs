using System.Collections.Generic;
using Recar2.Decisions;

namespace Recar2.Core
{
    public sealed partial class ProcessUnit
    {
        private IDecisionModifierProvider _decisionModifierProvider;

        /// <summary>The decision modifiers the channel's settings name (for example SpeedMeasureFactory).</summary>
        public IDecisionModifierProvider DecisionModifierProvider =>
            _decisionModifierProvider ??= new DecisionModifierProvider(_channel.DecisionModifiers);
    }

    public sealed partial class VideoChannel
    {
        /// <summary>The factory names of the decision modifiers, from the channel's Modifiers setting.</summary>
        internal IReadOnlyList<string> DecisionModifiers { get; set; } = new string[0];
    }
}
