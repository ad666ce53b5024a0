/*
 * Builds a ping for the location ping endpoint whose body is a serialized RequestPing, ignoring
 * the encryption key. Its string content is a fresh Guid on every call, so a queue that compares
 * content never sees two pings as equal.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Ixnotro.Common.Utils;
using Ixnotro.Communication.Core.Models;
using Newtonsoft.Json;

namespace Ixnotro.Communication.Core.Messages
{
    public class MessagePing : Message
    {   
        private const string uid = "187E5790-2447-48F8-93B4-0CF7B7638100";
        private const string InitAddr = "api/v1/location/ping";
        public override string ApiAddress => InitAddr;
        public override IReadOnlyDictionary<string, string> Headers { get; }

        public MessagePing(string baseAddress, IReadOnlyDictionary<string, string> headers, string id = null) : base(uid, id, baseAddress)
        {
            Headers = headers;
        }
        
        protected override HttpContent GetContent(byte[] key)
        {
            return new StringContent(JsonConvert.SerializeObject(new RequestPing()));
        }

        /// <summary>
        /// The error text is dropped: subscribers to SubjResponse get an empty Response with an
        /// empty raw body, and the send reports Done rather than passing the error on.
        /// </summary>
        protected override MessageSendResult NotifyError(string error)
        {
            var resp = new Response();
            SubjResponse.OnNext(new ResponseModel(resp, ""));
            return MessageSendResult.Done;
        }

        protected override void ResultSync(ResponseModel resp, DateTime start)
        {
        }

        public override string GetStringContent()
        {
            return Guid.NewGuid().ToString();
        }

        protected override string GetLog()
        {
            return null;
        }
    }
}
