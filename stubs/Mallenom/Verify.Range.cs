// Stand-in for the outside Mallenom framework: range checks on arguments, only the members Recar2
// calls, written from its callers.
using System;

namespace Mallenom
{
    public static partial class Verify
    {
        public static partial class Argument
        {
            /// <summary>Throws unless minimum &lt;= value &lt;= maximum.</summary>
            public static void IsInRange<T>(T minimum, T value, T maximum, string parameterName) where T : IComparable<T>
            {
                if (value.CompareTo(minimum) < 0 || value.CompareTo(maximum) > 0)
                    throw new ArgumentOutOfRangeException(parameterName, value, $"The value lies outside {minimum}..{maximum}.");
            }
        }
    }
}
