/*
 * Fetches the list of supported event type codes from the cloud. It falls back to every value of
 * EventTypeModels when the response code is nonzero, the body fails to parse, or the result is
 * null.
 */
using System;
using System.Linq;
using System.Net.Http;
using Ixnotro.Common.Models;
using Ixnotro.Communication.Messages;
using Ixnotro.Communication.Models;
using Loggers;
using Newtonsoft.Json;

namespace Ixnotro.Communication.Services
{
    public class EventTypesService: CloudService<int[]>
    {
        public EventTypesService(HttpClient http, HttpModel httpModel) : base(http, httpModel)
        {
        }

        protected override int[] ParseResponse(ResponseModel model)
        {
            // The fallback list is built first, so every failure path returns the same full local
            // list.
            var res = Enum
                .GetValues(typeof(EventTypeModels))
                .OfType<EventTypeModels>()
                .Select(i => (int)i)
                .ToArray();
            try
            {
                if ((model.Response as Response)?.code == 0)
                    return JsonConvert.DeserializeObject<ResponseEventTypes>(model.RowResponse).result ?? res;
            }
            catch (Exception e) { LoggerEx.Log(e); }

            return res;
        }

        protected override Message GetMessage()
        {
            return new MessageEventInfos(HttpModel.BaseAddress, HttpModel.BaseHeaders, null);
        }
    }
}
