namespace Ixnotro.Common.Types
{
	/// <summary>
	/// type od cameras
	/// </summary>
	public enum CameraTypes
	{
		/// <summary>
		/// webcam device
		/// </summary>
		Webcam = 0,

		/// <summary>
		/// unknown IP camera
		/// </summary>
		ManualPattern = 1,

		/// <summary>
		/// untested IP camera
		/// </summary>
		Manual = 2,

		/// <summary>
		/// untested IP camera
		/// </summary>
		ManualOnvif = 3,

		/// <summary>
		/// Onvif camera
		/// </summary>
		Onvif = 4
	}
}
