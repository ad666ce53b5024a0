/*
 * Message that asks api/v2/channels/info for channel data by sending an empty
 * RequestChannelPayment encrypted with the send key. Instances share one fixed group Guid, have no
 * log text and support only encoded sending.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Ixnotro.Common.Utils;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using Ixnotro.Communication.Models;
using UtilsCommon;

namespace Ixnotro.Communication.Messages
{
    internal class MessageChannelsPayment : Message
    {
        private const string uid = "7AA0C382-73D6-482D-BCAE-A702ADC55020";
        private const string Addr = "api/v2/channels/info";
        public override string ApiAddress => Addr;
        public override IReadOnlyDictionary<string, string> Headers { get; }

        public MessageChannelsPayment(string baseAddress, IReadOnlyDictionary<string, string> headers, string id = null)
            : base(Guid.Parse(uid), id, baseAddress)
        {
            this.Headers = headers;
        }


        protected override HttpContent GetContent(byte[] key)
        {
            // The body carries no caller data; a new default request is serialized and encrypted
            // on each send.
            return new StringContent(JsonConvert.SerializeObject(new RequestChannelPayment()).EncryptAes(key));
        }

        protected override HttpContent GetContent()
        {
            throw new NotSupportedException();
        }

        public override string GetStringContent()
        {
            return "";
        }

        protected override string GetLog()
        {
            return null;
        }
    }
}
