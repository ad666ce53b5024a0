/*
 * Message that posts a RequestChannelState to api/v1/channel/stat. The content is serialized to
 * JSON and encrypted with the send key. Every instance shares one fixed group Guid and produces no
 * console log. Only the encoded path is supported.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Ixnotro.Common.Utils;
using Ixnotro.Communication.Models;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using UtilsCommon;

namespace Ixnotro.Communication.Messages
{
    public class MessageChannelState : Message
    {
        private const string uid = "F2F72C56-6665-474C-887B-9F022B50679B";
        private const string InitAddr = "api/v1/channel/stat";
        private readonly RequestChannelState _content;
        public override string ApiAddress => InitAddr;
        public override IReadOnlyDictionary<string, string> Headers { get; }

        public MessageChannelState(RequestChannelState content, string baseAddress
            , IReadOnlyDictionary<string, string> headers, string id = null)
            : base(Guid.Parse(uid), id, baseAddress)
        {
            this.Headers = headers;
            _content = content;
        }

        protected override HttpContent GetContent(byte[] key)
        {
            return new StringContent(JsonConvert.SerializeObject(_content).EncryptAes(key));
        }

        protected override HttpContent GetContent()
        {
            // Sending with encoded false reaches here, and SendSync turns the exception into a
            // code -1 response.
            throw new NotSupportedException();
        }

        public override string GetStringContent()
        {
            // Returns a fresh Guid string on every call rather than the content.
            return Guid.NewGuid().ToString();
        }

        protected override string GetLog()
        {
            return null;
        }
    }
}
