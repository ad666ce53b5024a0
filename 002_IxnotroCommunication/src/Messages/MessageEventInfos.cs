/*
 * Message that requests api/v1/event/types by posting an empty RequestEventTypes, serialized and
 * encrypted with the send key. All instances share one fixed group Guid, produce no log text and
 * support only encoded sending.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Ixnotro.Common.Utils;
using Newtonsoft.Json;
using Ixnotro.Communication.Models;
using System.Collections.Concurrent;
using UtilsCommon;

namespace Ixnotro.Communication.Messages
{
    internal class MessageEventInfos : Message
    {
        private const string uid = "988A8E8B-465D-4179-931E-99074C3A3190";
        private const string Addr = "api/v1/event/types";
        public override string ApiAddress => Addr;
        public override IReadOnlyDictionary<string, string> Headers { get; }

        public MessageEventInfos(string baseAddress, IReadOnlyDictionary<string, string> headers, string id = null) 
            : base(Guid.Parse(uid), id, baseAddress)
        {
            this.Headers = headers;
        }

        protected override HttpContent GetContent(byte[] key)
        {
            return new StringContent(JsonConvert.SerializeObject(new RequestEventTypes()).EncryptAes(key));
        }

        protected override string GetLog()
        {
            return null;
        }

        public override string GetStringContent()
        {
            return "";
        }

        protected override HttpContent GetContent()
        {
            // Sending with encoded false reaches here, and SendSync reports the exception as a
            // code -1 response.
            throw new NotSupportedException();
        }
    }
}
