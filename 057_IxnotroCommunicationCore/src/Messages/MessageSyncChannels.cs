/*
 * Sends the channel sync request to the v2 sync endpoint. The request object is serialized to JSON
 * and AES-encrypted with the key passed to GetContent, and the encrypted text becomes the body.
 * GetStringContent returns the unencrypted JSON, so queue deduplication compares requests by their
 * JSON form.
 */
using System.Collections.Generic;
using System.Net.Http;
using Ixnotro.Common.Utils;
using Ixnotro.Communication.Core.Models;
using Newtonsoft.Json;

namespace Ixnotro.Communication.Core.Messages
{
    public class MessageSyncChannels : Message
    {   
        private const string uid = "DADA1738-2398-467F-A946-B9A3AE84FC36";
        private const string InitAddr = "api/v2/location/sync_channels";
        private readonly RequestSyncChannels _content;

        public override string ApiAddress => InitAddr;
        public override IReadOnlyDictionary<string, string> Headers { get; }

        public MessageSyncChannels(RequestSyncChannels content, string baseAddress, IReadOnlyDictionary<string, string> headers, string id = null) : base(uid, id, baseAddress)
        {
            Headers = headers;
            _content = content;
        }
        protected override HttpContent GetContent(byte[] key)
        {
            return new StringContent(AesCryptEx.EncryptAes(JsonConvert.SerializeObject(_content), key));
        }

        protected override string GetLog()
        {
            // The log text embeds the full unencrypted request JSON.
            return GetIfDebugLog("Sync channels " + JsonConvert.SerializeObject(_content));
        }

        public override string GetStringContent()
        {
            return JsonConvert.SerializeObject(_content);
        }
    }
}
