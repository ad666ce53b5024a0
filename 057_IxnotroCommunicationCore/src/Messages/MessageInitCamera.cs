/*
 * Registers a camera channel by posting a RequestCameraInit to api/v1/channel/init as encrypted
 * JSON; as an IChannelMessage, it exposes the channel id from the payload.
 */
using Ixnotro.Communication.Core.Models;
using Ixnotro.Common.Utils;
using Loggers;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;

namespace Ixnotro.Communication.Core.Messages
    {
    public class MessageInitCamera : Message,IChannelMessage
        {
        private const string uid = "9B03D5D6-8E66-47E7-807F-1708F19C7516";
        private const string InitAddr = "api/v1/channel/init";

        private readonly RequestCameraInit _content;

        public override string ApiAddress => InitAddr;
        public override IReadOnlyDictionary<string, string> Headers { get; }

        #region Implementation of IChannelMessage

        /// <summary>
        /// Null-safe: a null payload gives a null ChannelId.
        /// </summary>
        public string ChannelId => _content?.id;

        #endregion
        public MessageInitCamera(RequestCameraInit content,
            string baseAddress, IReadOnlyDictionary<string, string> headers, string id = null) : base(uid, id, baseAddress)
            {
            Headers = headers;
            _content = content;
            }

        protected override HttpContent GetContent(byte[] key)
            {
            return new StringContent(AesCryptEx.EncryptAes(JsonConvert.SerializeObject(_content), key));
            }

        /// <summary>
        /// Unlike ChannelId, this dereferences _content, so a null payload throws during the send
        /// and becomes code -1.
        /// </summary>
        protected override string GetLog() => GetIfDebugLog("[!]  Init camera id: " + _content.id);

        /// <summary>
        /// Serializes the payload and writes it to the debug log on every call, so calling it has a
        /// logging side effect.
        /// </summary>
        public override string GetStringContent()
            {
            var res = JsonConvert.SerializeObject(_content);
            res.LogDebug1("::::: MessageInitCamera :::::");
            return res;
            }
        }
    }
