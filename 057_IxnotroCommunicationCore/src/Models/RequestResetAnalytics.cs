using Ixnotro.Communication.Common;
using Ixnotro.Communication.Common.Types;
using System;

namespace Ixnotro.Communication.Core.Models
{
	/// <summary>
	/// reset_time is serialized as given, with no conversion to UTC here.
	/// </summary>
	public class RequestResetAnalytics
	{
		public string id { get; set; }
		public DateTime reset_time { get; set; }
	}
}
