namespace DorsaRel.CentralServerUpdate
{
	/// <summary>
	/// Ends running application processes before updating and can reboot the machine.
	/// </summary>
	internal interface IAppKiller
	{
		/// <summary>
		/// Завершает все Lornelio процессы 
		/// </summary>
		/// <returns>
		/// true- процессы убиты успешно, иначе false
		/// </returns>	
		bool KillAll();
		void RebootMachine(string cmdArgs);
	}
}
