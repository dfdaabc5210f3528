// Stand-in for the outside Mallenom framework: argument checks and annotations, only the members
// Recar2 calls, written from its callers.
using System;

namespace Mallenom
{
    /// <summary>Marks a value that is never null.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class NotNullAttribute : Attribute
    {
    }

    /// <summary>Checks that throw when a caller breaks a rule.</summary>
    public static partial class Verify
    {
        /// <summary>Argument checks: the parameter name is optional.</summary>
        public static partial class Argument
        {
            public static void IsNotNull(object value, string parameterName = null)
            {
                if (value == null) throw new ArgumentNullException(parameterName);
            }

            public static void IsNeitherNullNorWhitespace(string value, string parameterName = null)
            {
                IsNotNull(value, parameterName);
                if (value.Trim().Length == 0) throw new ArgumentException("Value is empty or whitespace.", parameterName);
            }

            public static void IsNotNegative(int value, string parameterName = null)
            {
                if (value < 0) throw new ArgumentOutOfRangeException(parameterName, value, "Value is negative.");
            }
        }
    }
}
