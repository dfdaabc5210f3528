/*
 * Maps the registry enums to the path segments that RegistryKeyUtil joins into key paths. A
 * location picks an optional hive prefix, a mode picks the Software or System root, and a WOW
 * value picks an optional redirect segment. Any value outside the listed cases throws
 * ArgumentOutOfRangeException.
 */
using System;

namespace CommonTools.RegistryKey
{
    public static class RegistryKeyExtensions
    {
        /// <summary>
        /// Default leaves out the hive. For example, Default with System gives System, while Hklm
        /// with System gives HKLM\System.
        /// </summary>
        public static String ToNode(this RegistryKeyLocation registryKeyLocation, RegistryKeyLocationMode registryKeyLocationMode = RegistryKeyLocationMode.Software)
        {
            switch (registryKeyLocation)
            {
                case RegistryKeyLocation.Default:
                    return ToNode(registryKeyLocationMode) ?? "";
                case RegistryKeyLocation.Hkcu:
                    return "HKCU\\" + ToNode(registryKeyLocationMode);
                case RegistryKeyLocation.Hklm:
                    return "HKLM\\" + ToNode(registryKeyLocationMode);
                default:
                    throw new ArgumentOutOfRangeException("registryKeyLocation", registryKeyLocation, null);
            }
        }

        public static String ToNode(this RegistryKeyLocationMode registryKeyLocationMode)
        {
            switch (registryKeyLocationMode)
            {
                case RegistryKeyLocationMode.Software:
                    return "Software";
                case RegistryKeyLocationMode.System:
                    return "System";
                default:
                    throw new ArgumentOutOfRangeException("registryKeyLocationMode", registryKeyLocationMode, null);
            }
        }

        /// <summary>
        /// Wow returns Wow6432Node with its trailing backslash, so callers append the next segment
        /// directly, and Default adds nothing.
        /// </summary>
        public static String ToNode(this RegistryWowVersion registryWowVersion)
        {
            switch (registryWowVersion)
            {
                case RegistryWowVersion.Default:
                    return String.Empty;
                case RegistryWowVersion.Wow:
                    return "Wow6432Node\\";
                default:
                    throw new ArgumentOutOfRangeException("registryWowVersion", registryWowVersion, null);
            }
        }
    }
}
