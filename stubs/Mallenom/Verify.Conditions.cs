// Stand-in for the outside Mallenom framework: condition checks on arguments, only the members
// Recar2 calls, written from its callers.
using System;

namespace Mallenom
{
    public static partial class Verify
    {
        public static partial class Argument
        {
            /// <summary>Throws when the condition about an argument holds.</summary>
            public static void IsFalse(bool condition, string message)
            {
                if (condition) throw new ArgumentException(message);
            }

            /// <summary>Throws when the condition about the named argument holds.</summary>
            public static void IsFalse(bool condition, string parameterName, string message)
            {
                if (condition) throw new ArgumentException(message, parameterName);
            }
        }
    }
}
