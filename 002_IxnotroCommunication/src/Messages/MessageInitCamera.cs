/*
 * Describes the camera initialization request for one channel. The RequestCameraInit model is
 * serialized to JSON, AES-encrypted with the key passed to GetContent and posted to a fixed init
 * path. GetStringContent returns the same JSON unencrypted, and SingleQueue compares that text to
 * skip re-queuing unchanged content for a group.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;

using Ixnotro.Communication.Models;
using Ixnotro.Common.Utils;


namespace Ixnotro.Communication.Messages
{
    public class MessageInitCamera : Message, IChannelMessage
    {
        private const string uid = "9B03D5D6-8E66-47E7-807F-1708F19C7516";
        private const string InitAddr = "api/v1/channel/init";

        readonly RequestCameraInit _content;

        public override string ApiAddress => InitAddr;
        public override IReadOnlyDictionary<string, string> Headers { get; }

        public string ChannelId => _content?.id;

        public MessageInitCamera(RequestCameraInit content,
            string baseAddress, IReadOnlyDictionary<string, string> headers, string id = null)
            : base(Guid.Parse(uid), id, baseAddress)
        {
            this.Headers = headers;

            _content = content;
        }
        /// <summary>
        /// Only this keyed overload produces a body; the keyless one below throws.
        /// </summary>
        protected override HttpContent GetContent(byte[] key) => new StringContent(AesCryptEx.EncryptAes(JsonConvert.SerializeObject(_content), key));
      
        /// <summary>
        /// Reads _content.id directly, so unlike ChannelId it needs a non-null content.
        /// </summary>
        protected override string GetLog() => Environment.NewLine + "[!]  Init camera id: " + _content.id;

        public override string GetStringContent()=> JsonConvert.SerializeObject(_content);
        protected override HttpContent GetContent() => throw new NotImplementedException();
    }
}
