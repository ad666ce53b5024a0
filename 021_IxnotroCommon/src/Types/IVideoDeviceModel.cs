namespace Ixnotro.Common.Types
{
	/// <summary>
	/// base camera model interface
	/// </summary>
	public interface IVideoDeviceModel
	{
		/// <summary> get camera type </summary>
		CameraTypes CameraType { get; }

		/// <summary>
		/// get property value or NULL
		/// </summary>
		string GetPropertyString( string propName );
	}
}
