/*
 * Fetches a location value from the cloud. A nonzero code, a response that is not a Response, or a
 * parse failure yields 0, so 0 covers both failure and a genuine zero result.
 */
using System;
using System.Net.Http;
using Ixnotro.Communication.Messages;
using Ixnotro.Communication.Models;
using Loggers;
using Newtonsoft.Json;

namespace Ixnotro.Communication.Services
{
    public class LocationInfoService: CloudService<uint>
    {
        public LocationInfoService(HttpClient http, HttpModel httpModel) : base(http, httpModel)
        {
        }

        protected override uint ParseResponse(ResponseModel model)
        {
            try
            {
                if ((model.Response as Response)?.code == 0) return JsonConvert.DeserializeObject<ResponseLocationInfo>(model.RowResponse).result;
            }
            catch (Exception e) { LoggerEx.Log(e); }

            return 0;
        }

        protected override Message GetMessage()
        {
            // A new message is built for each send from the shared base address and headers.
            return new MessageGetLocationInfos(HttpModel.BaseAddress, HttpModel.BaseHeaders, null);
        }
    }
}
