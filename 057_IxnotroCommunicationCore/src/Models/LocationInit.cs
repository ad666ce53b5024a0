using Ixnotro.Common.Models;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Storage.Interfaces.Types;
using Loggers;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace Ixnotro.Communication.Core.Models
{
	public static class LocationInitEx
	{
		/// <summary>
		/// Both timezone fields come from the machine's local zone, not from the location data.
		/// </summary>
		public static RequestLocationInit Convert(this LocationInit self)
			=> new RequestLocationInit
			{
				name = self.Name,
				timezone = TimeZoneInfo.Local.StandardName,
				posix_timezone = TimeZoneConverter.TZConvert.WindowsToIana(TimeZoneInfo.Local.Id, "001"),
				options = new RequestLocationInit.RequestLocationOptions
							{
								ver = self.Version.Version.ToString(3),
							}
			};

		public static RequestSyncChannels Convert(this SyncChannels self)
			=> new RequestSyncChannels { channels = self.CnannelIds.ToArray() };
	}

	public class RequestLocationInit
	{
		public string name { get; set; }
		public string timezone { get; set; }
		public string posix_timezone { get; set; }
		public RequestLocationOptions options { get; set; } = new RequestLocationOptions();
		public class RequestLocationOptions
		{
			public string ver { get; set; }
		}
	}

	public class RequestSyncChannels
	{
		public string[] channels { get; set; }
	}
}
