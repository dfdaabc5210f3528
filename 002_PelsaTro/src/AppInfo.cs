namespace DorsaRel
{
    /// <summary>
    /// Inspects the running executable's name.
    /// </summary>
    internal static class AppInfo
    {
        /// <summary>
        /// AppName is the constant PelsaTro.exe, so this property is always false as the code
        /// stands.
        /// </summary>
        public static bool IsLornelioRunning => SysPaths.AppName.ToLowerInvariant().Contains("lornelio");
    }
}
