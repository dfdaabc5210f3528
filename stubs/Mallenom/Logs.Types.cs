// Stand-in for the outside Mallenom framework: logs named after a type, only the members Recar2
// calls, written from its callers.
using System;

namespace Mallenom.Diagnostics.Logs
{
    public static partial class LogManager
    {
        /// <summary>Returns the log named after the class.</summary>
        public static ILog GetLog(Type type) => GetLog((type ?? throw new ArgumentNullException(nameof(type))).Name);
    }
}
