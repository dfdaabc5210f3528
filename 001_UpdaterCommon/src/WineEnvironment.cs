using System;
using System.Runtime.InteropServices;

namespace UpdaterCommon
{
	/// <summary>
	/// Detects Wine by probing for the wine_get_version export, which exists only under Wine.
	/// </summary>
	public static class WineEnvironment
	{
		/// <summary>
		/// Реализация функции проверки запуска кода под Wine в соответствии с
		/// рекомендацией вайна https://marc.info/?l=wine-devel&m=161683584726576&w=2
		/// </summary>
		/// <returns>Указатель на строку с версией Wine; строка принадлежит Wine и не освобождается</returns>
		[DllImport("ntdll.dll", EntryPoint = "wine_get_version")]
		private static extern IntPtr wine_get_version();

		/// <summary>
		/// Признак того, что версия Wine доступна (код выполняется под Wine).
		/// </summary>
		private static readonly Lazy<bool> WineVersionAvailability = new Lazy<bool>(IsWineVersionAvailable);

		/// <summary>
		/// The probe runs once and its result is cached for the life of the process.
		/// </summary>
		public static bool IsWineUsed => WineVersionAvailability.Value;

		private static bool IsWineVersionAvailable()
		{
			try
			{
				// Outside Wine the entry point is missing and the call throws, which is read as
				// not Wine.
				return !string.IsNullOrEmpty(Marshal.PtrToStringAnsi(wine_get_version()));
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
