namespace Ixnotro.Communication.Core.Models
{
	class RequestLocationInfo { }
	/// <summary>
	/// Only the numeric code is interpreted by the shared helpers; result is passed through.
	/// </summary>
	public class ResponseLocationInfo
	{
		public int code { get; set; }
		public string msg { get; set; }
		public uint result { get; set; }
	}
}
