namespace Ixnotro.Communication.Core.Models
{
	class RequestLocationPermissions { }
	/// <summary>
	/// Same shape as the location info response: code, message and a numeric result.
	/// </summary>
	public class ResponseLocationPermissions
	{
		public int code { get; set; }
		public string msg { get; set; }
		public uint result { get; set; }
	}
}
