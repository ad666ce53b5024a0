namespace Ixnotro.Common.Types
{
	/// <summary>
	/// Values rise with resolution, with None as 0.
	/// </summary>
	public enum Resolutions
	{
		None = 0,
		p144 = 1,
		p240 = 2,
		p360 = 3,
		p480 = 4,
		p720 = 5,
		p1080 = 6,
		p1440 = 7,
		/// <summary>
		/// Start step of new channels: the largest size a web camera offers, mapped by
		/// ResolutionNameUtil.GetResolution for network cameras.
		/// </summary>
		HighResolution = 8
	}
}
