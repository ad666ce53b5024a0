/*
 * Sends one snapshot image for a channel to the snapshot endpoint as raw bytes, with the channel
 * id added as an X-Channel header. Content text is a fresh Guid on each call, so queues that drop
 * repeated content never drop a snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Ixnotro.Common.Utils;
using Ixnotro.Communication.Core.Models;
using Newtonsoft.Json;

namespace Ixnotro.Communication.Core.Messages
{
    public class MessageSnapshot : Message
    {
        private const string uid = "492A888D-CE48-4990-936F-2D12D3A32D95";
        private const string InitAddr = "api/v1/snapshot";

        private readonly byte[] _content;

        public override string ApiAddress => InitAddr;
        public override IReadOnlyDictionary<string, string> Headers { get; }

        public MessageSnapshot(string channelId, 
            byte[] content, 
            string baseAddress, 
            IReadOnlyDictionary<string, string> headers, 
            string id = null) : base(uid, id, baseAddress)
        {
            // ToDictionary throws ArgumentException if the passed headers already hold an
            // X-Channel key, and Concat throws if headers is null.
            Headers = headers.Concat(new KeyValuePair<string, string>[] {new KeyValuePair<string, string>("X-Channel", channelId)}).ToDictionary(it => it.Key, it => it.Value);
            _content = content;
        }

        protected override HttpContent GetContent(byte[] key)
        {
            return new ByteArrayContent(_content);
        }

        protected override string GetLog()
        {
            return GetIfDebugLog("Set snapshot");
        }

        public override string GetStringContent()
        {
            return Guid.NewGuid().ToString();
        }
    }
}
