namespace Ixnotro.Common.Models
{
	/// <summary>
	/// Processor type
	/// </summary>
	public enum ProcessorModes
	{
		/// <summary>
		/// Auto is implicitly 1.
		/// </summary>
		Manual = 0,
		Auto
	}
}
