/*
 * Posts a RequestChannelState to api/v2/channel/stat, serialized to JSON and encrypted with the
 * per-request key that the base class supplies.
 */
using Ixnotro.Communication.Core.Models;
using Ixnotro.Common.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace Ixnotro.Communication.Core.Messages
    {
    public class MessageChannelState : Message
        {
        private const string uid = "F2F72C56-6665-474C-887B-9F022B50679B";
        private const string InitAddr = "api/v2/channel/stat";

        private readonly RequestChannelState _content;

        #region Implementation of Message
        public override string ApiAddress => InitAddr;

        public override IReadOnlyDictionary<string, string> Headers { get; }

        /// <summary>
        /// Headers are used as given, so the caller must supply X-Location and X-Client for the
        /// encoded send.
        /// </summary>
        public MessageChannelState(RequestChannelState content, string baseAddress, IReadOnlyDictionary<string, string> headers ,string id = null) 
            : base(uid, id, baseAddress)
            {
            Headers = headers;
            _content = content;
            }

        

        protected override HttpContent GetContent(byte[] key)
            {
            return new StringContent(AesCryptEx.EncryptAes(JsonConvert.SerializeObject(_content), key));
            }

        /// <summary>
        /// A new GUID per call.
        /// </summary>
        public override string GetStringContent() => Guid.NewGuid().ToString();

        /// <summary>
        /// Null keeps SendInternal from writing a send log line for this message.
        /// </summary>
        protected override string GetLog()
            {
            return null;
            }
        #endregion
        }
    }
