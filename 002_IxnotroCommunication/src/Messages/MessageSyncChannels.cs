/*
 * Sends the location's channel list for synchronization. RequestSyncChannels is serialized to
 * JSON, AES-encrypted with the key passed to GetContent and posted to the v2 sync path. No log
 * line is produced.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

using Newtonsoft.Json;
using Ixnotro.Communication.Models;
using Ixnotro.Common.Utils;


namespace Ixnotro.Communication.Messages
{
    public class MessageSyncChannels : Message
    {
        private const string uid = "DADA1738-2398-467F-A946-B9A3AE84FC36";
        private const string InitAddr = "api/v2/location/sync_channels";

        readonly RequestSyncChannels _content;

        public override string ApiAddress => InitAddr;
        public override IReadOnlyDictionary<string, string> Headers { get; }

        public MessageSyncChannels(RequestSyncChannels content,
            string baseAddress, IReadOnlyDictionary<string, string> headers, string id = null)
            : base(Guid.Parse(uid), id, baseAddress)
        {
            this.Headers = headers;

            _content = content;
        }
        protected override HttpContent GetContent(byte[] key) => new StringContent(AesCryptEx.EncryptAes(JsonConvert.SerializeObject(_content), key));

        protected override string GetLog() => null;

        /// <summary>
        /// This plain JSON feeds the queue's duplicate check, so an unchanged channel list is
        /// skipped until the group's cache entry is reset.
        /// </summary>
        public override string GetStringContent()=> JsonConvert.SerializeObject(_content);
        protected override HttpContent GetContent() => throw new NotImplementedException();
    }
}
