/*
 * Asks api/v1/channel/reset_analytic to reset a channel's analytics, sending RequestResetAnalytics
 * as encrypted JSON.
 */
using Ixnotro.Communication.Core.Models;
using Ixnotro.Common.Utils;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Net.Http;

namespace Ixnotro.Communication.Core.Messages
    {
    public class MessageResetAnalytics : Message, IChannelMessage
        {
        private const string uid = "577CED55-3B5D-48DB-AEA2-75C5DD5233AF";
        private const string InitAddr = "api/v1/channel/reset_analytic";

        private readonly RequestResetAnalytics _content;

        #region Overrides of Message

        public override string ApiAddress => InitAddr;

        public override IReadOnlyDictionary<string, string> Headers { get;  }

        #endregion

        #region Implementation of IChannelMessage

        /// <summary>
        /// Taken from the payload's id field; null if there is no payload.
        /// </summary>
        public string ChannelId => _content?.id;

        #endregion
        public MessageResetAnalytics(RequestResetAnalytics content, string baseAddress, IReadOnlyDictionary<string, string> headers, string id = null) 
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
        /// Ignores the error text and always reports Done, publishing nothing, so subscribers to
        /// ObserveResponse hear nothing from this path.
        /// </summary>
        protected override MessageSendResult NotifyError(string respStr)
            {
            return MessageSendResult.Done;
            }

        /// <summary>
        /// JSON of the payload; a null payload serializes as "null".
        /// </summary>
        public override string GetStringContent() => JsonConvert.SerializeObject(_content);

        /// <summary>
        /// Uses the null-safe ChannelId, so a null payload logs an empty id instead of throwing.
        /// </summary>
        protected override string GetLog() => GetIfDebugLog("Reset analytics chan id: " + ChannelId);
        }
    }
