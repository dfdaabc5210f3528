/*
 * Builds registry key paths as plain strings for the brand and for standard Windows keys, without
 * reading or writing the registry. Each builder asks RegistryKeyExtensions for the root segment
 * (an optional hive plus Software or System) and appends fixed subpaths, so with the default
 * location a result starts with Software or System and has no hive. The brand is added by the
 * builders themselves, so every builder that takes a caller fragment throws
 * InvalidOperationException if the fragment already contains the brand name, compared
 * case-insensitively. Builders that require a fragment also throw ArgumentException for null or
 * empty.
 */
using System;

namespace CommonTools.RegistryKey
{
    public static class RegistryKeyUtil
    {
        /// <summary>
        /// Inserted into every brand path and matched case-insensitively against caller fragments,
        /// so an argument such as brirarelServer is rejected.
        /// </summary>
        private const String BrandName = "Brirarel";
        private const String LocalizedBrandName = "Brirarel";

        /// <summary>
        /// These subpaths are appended after the root segment; for Run and Uninstall they also
        /// follow the optional Wow6432Node segment.
        /// </summary>
        private const String CurrentVersionRunKey = "Microsoft\\Windows\\CurrentVersion\\Run";
        private const String CurrentVersionUninstallKey = "Microsoft\\Windows\\CurrentVersion\\Uninstall";
        private const String CurrentControlSetServicesKey = "CurrentControlSet\\Services";
        private const String CurrentVersionPoliciesKey = "Microsoft\\Windows\\CurrentVersion\\Policies";
        private const String CurrentVersionWinLogonKey = "Microsoft\\Windows NT\\CurrentVersion\\Winlogon";

        // 'Software\'
        // 'System\'
        // 
        //     'Brirarel\'  'Section of application
        //
        //   'Additional' 
        //
        public static String GetSimpleBrandKey(String additionalPath = "", RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default)
        {
            // additionalPath may be empty but not null, because it is lowered before anything
            // else. For example, "Logs" under Hkcu gives HKCU\Software\Brirarel\Logs.
            if (additionalPath.ToLowerInvariant().Contains(BrandName.ToLowerInvariant()))
                throw new InvalidOperationException("BrandName");

            var node = registryKeyLocation.ToNode(RegistryKeyLocationMode.Software);
            // An empty additionalPath yields just Software\Brirarel, with no trailing backslash.
            var additionalPathChecked = !String.IsNullOrEmpty(additionalPath) ? @"\" + additionalPath : String.Empty;
            return node + @"\" + BrandName + additionalPathChecked;
        }

        // 'Software\'
        // 'System\'
        // 
        //     'Brirarel\'  'Section of application
        //
        //         'Brirarel'
        //
        //           'Additional'
        //
        public static String GetComplexBrandKey(String brandAppName, RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default, RegistryKeyLocationMode registryKeyLocationMode = RegistryKeyLocationMode.Software)
        {
            // brandAppName is required here, unlike the optional fragment of GetSimpleBrandKey.
            if (String.IsNullOrEmpty(brandAppName))
                throw new ArgumentException("brandAppName");

            if (brandAppName.ToLowerInvariant().Contains(BrandName.ToLowerInvariant()))
                throw new InvalidOperationException("BrandName");

            // The mode parameter lets this brand key sit under System instead of Software.
            var node = registryKeyLocation.ToNode(registryKeyLocationMode);
            // The brand appears twice, the second time joined to the app name with no separator.
            // For example, "Server" gives Software\Brirarel\BrirarelServer.
            return node + @"\" + BrandName + @"\" + BrandName + brandAppName;
        }

        public static String GetSystemKey(String additionalPath, RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default)
        {
            // An empty additionalPath returns just the System root, for example HKLM\System for
            // Hklm; unlike the brand builders, no brand segment is added.
            if (additionalPath.ToLowerInvariant().Contains(BrandName.ToLowerInvariant()))
                throw new InvalidOperationException("BrandName");

            var node = registryKeyLocation.ToNode(RegistryKeyLocationMode.System);
            var additionalPathChecked = !String.IsNullOrEmpty(additionalPath) ? @"\" + additionalPath : String.Empty;
            return node + additionalPathChecked;
        }

        // Software\
        // 
        //  Wow6432Node\ 
        //
        //     Microsoft\
        //
        //         Windows\
        //
        //             CurrentVersion\
        //
        //                 Run
        //
        public static String GetWindowsRunKey(RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default, RegistryWowVersion registryWowVersion = RegistryWowVersion.Default)
        {
            // Wow6432Node follows the Software root and comes before Microsoft, so Hklm with Wow
            // gives HKLM\Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Run.
            var node = registryKeyLocation.ToNode(RegistryKeyLocationMode.Software);
            var wowNode = registryWowVersion.ToNode();
            return node + @"\" + wowNode + CurrentVersionRunKey;
        }

        // Software\
        // 
        //  Wow6432Node\ 
        //
        //     Microsoft\
        //
        //         Windows\
        //
        //             CurrentVersion\
        //
        //                 Uninstall
        //
        public static String GetWindowsUninstallKey(RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default, RegistryWowVersion registryWowVersion = RegistryWowVersion.Default)
        {
            var node = registryKeyLocation.ToNode(RegistryKeyLocationMode.Software);
            var wowNode = registryWowVersion.ToNode();
            return node + @"\" + wowNode + CurrentVersionUninstallKey;
        }

        // Software\
        // 
        //  Wow6432Node\ 
        //
        //     Microsoft\
        //
        //         Windows\
        //
        //             CurrentVersion\
        //
        //                 Uninstall
        //
        //                    Brirarel*
        //
        public static String GetWindowsUninstallKey(String brandAppName, RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default, RegistryWowVersion registryWowVersion = RegistryWowVersion.Default)
        {
            // Rejecting null or empty keeps the result from ending at a bare Brirarel segment
            // under Uninstall.
            if (String.IsNullOrEmpty(brandAppName))
                throw new ArgumentException("brandAppName");

            if (brandAppName.ToLowerInvariant().Contains(BrandName.ToLowerInvariant()))
                throw new InvalidOperationException("BrandName");

            // The brand and app name are joined directly. For example, "Server_is1" gives
            // ...\Uninstall\BrirarelServer_is1.
            return GetWindowsUninstallKey(registryKeyLocation, registryWowVersion) + @"\" + BrandName + brandAppName;
        }

        // System\
        // 
        //     CurrentControlSet\
        //
        //         Services\
        //
        //             Brirarel*
        //
        public static String GetControlSetServicesKey(String brandAppName, RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default)
        {
            // The name is appended to Brirarel with no separator, so "Agent" gives
            // System\CurrentControlSet\Services\BrirarelAgent.
            if (String.IsNullOrEmpty(brandAppName))
                throw new ArgumentException("brandAppName");

            if (brandAppName.ToLowerInvariant().Contains(BrandName.ToLowerInvariant()))
                throw new InvalidOperationException("BrandName");

            // The services key lies under the System root, not the Software root.
            var node = registryKeyLocation.ToNode(RegistryKeyLocationMode.System);
            return node + @"\" + CurrentControlSetServicesKey + @"\" + BrandName + brandAppName;
        }

        // Software\
        // 
        //     Microsoft\
        //
        //         Windows\
        //
        //             CurrentVersion\
        //
        //                 Policies
        //
        //                     *
        //
        public static String GetWindowsPoliciesKey(String additionalPath, RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default)
        {
            // No Wow6432Node variant exists here, and a non-empty subkey is required; for example,
            // "System" gives Software\Microsoft\Windows\CurrentVersion\Policies\System.
            if (String.IsNullOrEmpty(additionalPath))
                throw new ArgumentException("additionalPath");

            if (additionalPath.ToLowerInvariant().Contains(BrandName.ToLowerInvariant()))
                throw new InvalidOperationException("BrandName");

            var node = registryKeyLocation.ToNode(RegistryKeyLocationMode.Software);
            return node + @"\" + CurrentVersionPoliciesKey + @"\" + additionalPath;
        }

        // Software\
        // 
        //     Microsoft\
        //
        //         Windows NT\
        //
        //             CurrentVersion\
        //
        //                 Winlogon
        //
        public static String GetWinLogonKey(RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default)
        {
            // Winlogon lies under Windows NT rather than Windows, and no Wow6432Node segment is
            // offered.
            var node = registryKeyLocation.ToNode(RegistryKeyLocationMode.Software);
            return node + @"\" + CurrentVersionWinLogonKey;
        }

        // Software\
        // 
        //     *
        //
        public static String GetSoftwareKey(String additionalPath, RegistryKeyLocation registryKeyLocation = RegistryKeyLocation.Default)
        {
            // NetFrameworkInstaller passes a full subpath here; the value is appended as given, so
            // its trailing backslash stays in the result.
            if (String.IsNullOrEmpty(additionalPath))
                throw new ArgumentException("additionalPath");

            if (additionalPath.ToLowerInvariant().Contains(BrandName.ToLowerInvariant()))
                throw new InvalidOperationException("BrandName");

            var node = registryKeyLocation.ToNode(RegistryKeyLocationMode.Software);
            return node + @"\" + additionalPath;
        }
    }
}
