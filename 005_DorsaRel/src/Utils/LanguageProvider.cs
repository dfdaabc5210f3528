using CommonTools.RegistryKey;

namespace DorsaRel.Utils
{
    /// <summary>
    /// Finds the language an installed client or server was set up with. The installer records it
    /// in the product's uninstall entry; an empty string means none was found.
    /// </summary>
    internal static class LanguageProvider
    {
        private const string LanguageValueName = "Inno Setup: Language";

        private static readonly string[] ServerAppIds =
        {
            "Server_is1", "Server(x64)_is1", "Standalone_is1", "Standalone(x64)_is1",
            "Standalone_Ultra_is1", "Standalone(x64)_Ultra_is1", "Server_Ultra_is1", "Server(x64)_Ultra_is1"
        };

        private static readonly string[] ClientAppIds = { "LornelioClient(x64)_is1", "LornelioClient_is1" };

        public static string GetServerLanguage() => FindLanguage(ServerAppIds);

        public static string GetClientLanguage() => FindLanguage(ClientAppIds);

        private static string FindLanguage(string[] appIds)
        {
            foreach (var appId in appIds)
            {
                var key = RegistryKeyUtil.GetWindowsUninstallKey(appId, RegistryKeyLocation.Default, RegistryWowVersion.Default);
                var language = WinRegistryHelper.ReadRegHklmValue(key, LanguageValueName)
                               ?? WinRegistryHelper.ReadRegHklm64Value(key, LanguageValueName)
                               ?? WinRegistryHelper.ReadHkcuValue(key, LanguageValueName);
                if (!string.IsNullOrEmpty(language))
                    return language;
            }

            return string.Empty;
        }
    }
}
