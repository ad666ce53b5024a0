namespace Ixnotro.Service
{
	/// <summary>
	/// Custom control codes (128 to 255) handled in OnCustomCommand. Stop, run and restart use the
	/// codes ServiceUtil sends for the same requests.
	/// </summary>
	public enum ServiceStatusCommands
	{
		STOP = 130,
		RUN = 131,
		RESTART = 132,
		STOP_RELEASE = 133,
		FORCE_RUN = 134
	}
}
