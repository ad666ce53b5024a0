/*
 * Cloud service that requests channel payment data through MessageChannelsPayment and returns the
 * string-to-int result map of a ResponseChannelPayment.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Ixnotro.Communication.Core.Messages;
using Ixnotro.Communication.Core.Models;
using Loggers;
using Newtonsoft.Json;

namespace Ixnotro.Communication.Core.Services
{
	public class PaymentService : CloudService<Dictionary<string, int>>
	{
		public PaymentService(HttpClient http, HttpModel httpModel) : base(http, httpModel) { }
		protected override Dictionary<string, int> ParseResponse(ResponseModel model)
		{
			try
			{
				// No path returns null. A nonzero code, a missing result or a deserialize
				// exception each yield a new empty dictionary.
				if ((model.Response as Response)?.code == 0)
				{
					return JsonConvert.DeserializeObject<ResponseChannelPayment>(model.RowResponse).result ?? new Dictionary<string, int>();
				}
			}
			catch (Exception e)
			{
				e.Log();
			}

			return new Dictionary<string, int>();
		}
		protected override Message GetMessage() => new MessageChannelsPayment(HttpModel.BaseAddress, HttpModel.BaseHeaders);
	}
}
