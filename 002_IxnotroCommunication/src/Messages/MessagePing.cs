/*
 * Sends a ping whose body is plain JSON of a new RequestPing, ignoring the encryption key. On
 * error, an empty Response is published to SubjResponse and Done is returned.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

using Newtonsoft.Json;
using Ixnotro.Communication.Models;

namespace Ixnotro.Communication.Messages
{
    public class MessagePing : Message
    {
        private const string uid = "187E5790-2447-48F8-93B4-0CF7B7638100";
        private const string InitAddr = "api/v1/location/ping";

        public override string ApiAddress => InitAddr;
        public override IReadOnlyDictionary<string, string> Headers { get; }

        public MessagePing(string baseAddress, IReadOnlyDictionary<string, string> headers, string id = null)
            : base(Guid.Parse(uid), id, baseAddress)
        {
            this.Headers = headers;
        }

        protected override HttpContent GetContent(byte[] key) => new StringContent(JsonConvert.SerializeObject(new RequestPing()));

        protected override MessageSendResult NotifyError(string error)
        {
            var response = new Response() ;

            SubjResponse.OnNext(new ResponseModel(response, ""));

            return MessageSendResult.Done;
        }

        public override string GetStringContent()
        {
            // A fresh Guid on each call means SingleQueue's duplicate check never matches, so
            // every ping is queued. In SingleUniqueQueue, it also makes each queued ping of the
            // same group differ from the new one, so those older pings are removed first.
            return Guid.NewGuid().ToString();
        }

        protected override string GetLog() => null;
        protected override HttpContent GetContent() => throw new NotImplementedException();
    }
}
