namespace Ixnotro.Common.Types
{
	/// <summary>
	/// Available stream types for file parsing
	/// </summary>
	public enum StreamTypes
	{
		/// <summary>
		/// Unknown is 0, the default for an unset field.
		/// </summary>
		Unknown = 0,
		Auto = 1,
		TCP = 2,
		UDP = 3,
		UDP_MULTICAST = 4,
		HTTP = 5
	}
}
