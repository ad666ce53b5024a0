/*
 * Cloud service that requests location info through MessageGetLocationInfos and returns the uint
 * result read from a ResponseLocationInfo.
 */
using System;
using System.Net.Http;
using Ixnotro.Communication.Core.Messages;
using Ixnotro.Communication.Core.Models;
using Loggers;
using Newtonsoft.Json;


namespace Ixnotro.Communication.Core.Services
{
	public class LocationInfoService : CloudService<uint>
	{
		public LocationInfoService(HttpClient http, HttpModel httpModel) : base(http, httpModel)
		{
		}


		protected override uint ParseResponse(ResponseModel model)
		{
			try
			{
				// Zero covers every failure. A response that is not a Response, a nonzero code or
				// a deserialize exception each return 0.
				if (!((model.Response as Response)?.code == 0))
					return 0;

				return JsonConvert.DeserializeObject<ResponseLocationInfo>(model.RowResponse).result;
			}
			catch (Exception e)
			{
				e.Log();
			}

			return 0;
		}


		protected override Message GetMessage() => new MessageGetLocationInfos(HttpModel.BaseAddress, HttpModel.BaseHeaders);
	}
}
