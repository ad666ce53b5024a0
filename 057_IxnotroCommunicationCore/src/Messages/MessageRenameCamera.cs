/*
 * Renames a camera channel by posting a RequestCameraRename to api/v1/channel/rename as encrypted
 * JSON; ChannelId comes from the payload's channel_id.
 */
using Ixnotro.Communication.Core.Models;
using Ixnotro.Common.Utils;
using Loggers;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;

namespace Ixnotro.Communication.Core.Messages
    {
    public class MessageRenameCamera : Message,IChannelMessage
        {
        private const string uid = "27A2C328-20FB-4BD2-9143-B82FEB2E55FC";
        private const string InitAddr = "api/v1/channel/rename";

        private readonly RequestCameraRename _content;

        public override string ApiAddress => InitAddr;
        public override IReadOnlyDictionary<string, string> Headers { get; }

        #region Implementation of IChannelMessage

        /// <summary>
        /// Null-safe, unlike GetLog, which reads channel_id and name directly.
        /// </summary>
        public string ChannelId => _content?.channel_id;

        #endregion
        /// <summary>
        /// Headers are taken unchanged; they must carry X-Location and X-Client for the encoded
        /// send.
        /// </summary>
        public MessageRenameCamera(RequestCameraRename content,string baseAddress, IReadOnlyDictionary<string, string> headers, string id = null) 
            : base(uid, id, baseAddress)
        {
            Headers = headers;
            _content = content;
        }

        protected override HttpContent GetContent(byte[] key)
            {
            // Serialized on each send, so later changes to the payload object are picked up.
            return new StringContent(AesCryptEx.EncryptAes(JsonConvert.SerializeObject(_content), key));
            }

        /// <summary>
        /// Plain JSON of the payload, the same for the same content.
        /// </summary>
        public override string GetStringContent() => JsonConvert.SerializeObject(_content);

        protected override string GetLog()
            {
            return GetIfDebugLog($"MessageRenameCamera    {_content.channel_id} - {_content.name}");
            }
        }
    }
