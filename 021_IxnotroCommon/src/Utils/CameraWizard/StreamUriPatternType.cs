namespace Ixnotro.Common.Utils.CameraWizard
{
	/// <summary>
	/// Distributive type
	/// </summary>
	public enum StreamUriPatternType
	{
		/// <summary>
		/// Only one member; it is the default value 0.
		/// </summary>
		Ffmpeg = 0
	}
}
