using System;

namespace Ixnotro.Resources.Defines
{
	/// <summary>
	/// Video renderer chosen in the UI settings and sent to the player process; Imagehost selects the
	/// custom-drawn control, any other value the bitmap host.
	/// </summary>
	[Serializable]
	public enum PlayerType
	{
		Gstreamer = 0,
		Libvlc = 1,
		PlayLabCd1L1 = 2,
		Imagehost = 3
	}
}
