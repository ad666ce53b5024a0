/*
 * Asks the server to reset analytics for one channel, sending RequestResetAnalytics as JSON
 * AES-encrypted with the key given to GetContent. NotifyError ignores the response text and always
 * reports Done.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Ixnotro.Communication.Models;
using Ixnotro.Common.Utils;

using Newtonsoft.Json;


namespace Ixnotro.Communication.Messages
{
    public class MessageResetAnalytics : Message, IChannelMessage
    {
        private const string uid = "577CED55-3B5D-48DB-AEA2-75C5DD5233AF";
        private const string InitAddr = "api/v1/channel/reset_analytic";

        readonly RequestResetAnalytics _content;

        public override string ApiAddress => InitAddr;
        public override IReadOnlyDictionary<string, string> Headers { get; }

        /// <summary>
        /// Null when no content was given, so the log line below still builds with an empty id.
        /// </summary>
        public string ChannelId => _content?.id;

        public MessageResetAnalytics(RequestResetAnalytics content,
            string baseAddress, IReadOnlyDictionary<string, string> headers, string id = null)
            : base(Guid.Parse(uid), id, baseAddress)
        {
            this.Headers = headers;

            _content = content;
        }

        protected override HttpContent GetContent(byte[] key) => new StringContent(AesCryptEx.EncryptAes(JsonConvert.SerializeObject(_content), key));

        protected override MessageSendResult NotifyError(string respStr) => MessageSendResult.Done;

        /// <summary>
        /// SingleQueue compares this plain JSON, so a repeat reset with the same content is skipped
        /// until that group's cache entry is cleared.
        /// </summary>
        public override string GetStringContent() => JsonConvert.SerializeObject(_content);

        protected override string GetLog() => Environment.NewLine + "Reset analytics chan id: " + ChannelId;
        protected override HttpContent GetContent() => throw new NotImplementedException();
    }
}
