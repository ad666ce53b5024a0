namespace Ixnotro.Communication.Core.Models
{
	/// <summary>
	/// Serialized as-is; property names form the request field names.
	/// </summary>
	public class RequestProfileInit
	{
		public string id { get; set; }
		public int profile_type { get; set; }
		public string profile_name { get; set; }
		public int analytic { get; set; }
	}
}
