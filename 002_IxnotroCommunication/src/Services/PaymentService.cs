/*
 * Fetches channel payment data as a string-to-int dictionary. A failed code, a parse error or a
 * null result all give an empty dictionary, so this parser never returns null.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Ixnotro.Communication.Messages;
using Ixnotro.Communication.Models;
using Loggers;
using Newtonsoft.Json;

namespace Ixnotro.Communication.Services
{
    public class PaymentService: CloudService<Dictionary<string, int>>
    {
        public PaymentService(HttpClient http, HttpModel httpModel) : base(http, httpModel)
        {
        }

        protected override Dictionary<string, int> ParseResponse(ResponseModel model)
        {
            try
            {
                // A null raw body or a null deserialized object throws inside the try, and ends in
                // the same empty dictionary.
                if ((model.Response as Response)?.code == 0)
                    return JsonConvert.DeserializeObject<ResponseChannelPayment>(model.RowResponse).result ??
                           new Dictionary<string, int>();
            }
            catch (Exception e) { LoggerEx.Log(e); }

            return new Dictionary<string, int>();
        }

        protected override Message GetMessage()
        {
            return new MessageChannelsPayment(HttpModel.BaseAddress, HttpModel.BaseHeaders, null);
        }
    }
}
