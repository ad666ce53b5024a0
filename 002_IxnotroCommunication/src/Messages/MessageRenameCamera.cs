/*
 * Message that posts a RequestCameraRename to api/v1/channel/rename, encrypted with the send key,
 * and exposes the target channel through IChannelMessage. Its string content is the plain JSON of
 * the request, and its log names the channel and the new name.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Net.Http;
using Ixnotro.Common.Utils;
using Ixnotro.Communication.Models;
using Newtonsoft.Json;
using UtilsCommon;

namespace Ixnotro.Communication.Messages
{
    public class MessageRenameCamera : Message, IChannelMessage
    {
        private const string uid = "27A2C328-20FB-4BD2-9143-B82FEB2E55FC";
        private const string InitAddr = "api/v1/channel/rename";
        private readonly RequestCameraRename _content;
        public override string ApiAddress => InitAddr;
        public override IReadOnlyDictionary<string, string> Headers { get; }

        /// <summary>
        /// Null when no content was given.
        /// </summary>
        public string ChannelId => _content?.channel_id;

        public MessageRenameCamera(RequestCameraRename content, string baseAddress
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
            throw new NotSupportedException();
        }

        public override string GetStringContent()
        {
            // The same JSON that forms the encrypted body, before encryption.
            return JsonConvert.SerializeObject(_content);
        }

        protected override string GetLog()
        {
            return $"MessageRenameCamera    {_content.channel_id} - {_content.name}";
        }
    }
}
