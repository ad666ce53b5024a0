/*
 * Asks the cloud for event type codes through CloudService, using MessageEventInfos with the
 * shared base address and headers, and returns them as an int array.
 */
using System;
using System.Linq;
using System.Net.Http;
using Ixnotro.Common.Models;
using Ixnotro.Communication.Core.Messages;
using Ixnotro.Communication.Core.Models;
using Loggers;
using Newtonsoft.Json;

namespace Ixnotro.Communication.Core.Services
{
	public class EventTypesService : CloudService<int[]>
	{

		public EventTypesService(HttpClient http, HttpModel httpModel) : base(http, httpModel) { }


		protected override int[] ParseResponse(ResponseModel model)
		{
			// This fallback holds every EventTypeModels value cast to int. It is returned when the
			// code is not 0 or the response is not a Response, when result is null, or when
			// parsing throws.
			var allEvents = Enum.GetValues(typeof(EventTypeModels)).OfType<EventTypeModels>().Select(i => (int)i).ToArray();

			try
			{
				if ((model.Response as Response)?.code == 0)
					return JsonConvert.DeserializeObject<ResponseEventTypes>(model.RowResponse).result ?? allEvents;
			}
			catch (Exception e)
			{
				e.Log();
			}

			return allEvents;
		}


		protected override Message GetMessage() => new MessageEventInfos(HttpModel.BaseAddress, HttpModel.BaseHeaders);
	}
}
