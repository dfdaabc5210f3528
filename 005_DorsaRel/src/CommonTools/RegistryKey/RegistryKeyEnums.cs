/*
 * Enumerations passed to the registry key helpers to choose hive, view and key area.
 */
using Microsoft.Win32;

namespace CommonTools.RegistryKey
{
	public enum RegistryKeyLocation
	{
		Default,
		Hkcu,
		Hklm,
	}

	public enum RegistryWowVersion
	{
		Default,
		Wow,
	}

	public enum RegistryKeyLocationMode
	{
		Software,
		System,
	}
}
