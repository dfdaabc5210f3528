// Stand-in for the outside Mallenom framework: the IsTrue argument check.
using System;

namespace Mallenom
{
    public static partial class Verify
    {
        public static partial class Argument
        {
            /// <summary>Throws unless the condition about the named argument holds.</summary>
            public static void IsTrue(bool condition, string parameterName, string message)
            {
                if (!condition) throw new ArgumentException(message, parameterName);
            }
        }
    }
}
