using System;
using System.Collections.Generic;
using System.Linq;

namespace Recar2.Decisions
{
    /// <summary>Knows which decision modifiers (named after their factories) a process unit runs.</summary>
    public interface IDecisionModifierProvider
    {
        bool CheckModifier(string factoryName);
    }

    /// <summary>The decision modifiers a channel's settings name.</summary>
    public sealed class DecisionModifierProvider : IDecisionModifierProvider
    {
        private readonly HashSet<string> _factoryNames;

        public DecisionModifierProvider(IEnumerable<string> factoryNames)
        {
            _factoryNames = new HashSet<string>(
                (factoryNames ?? Enumerable.Empty<string>()).Select(n => n.Trim()).Where(n => n.Length > 0),
                StringComparer.Ordinal);
        }

        public bool CheckModifier(string factoryName) => factoryName != null && _factoryNames.Contains(factoryName);
    }
}
