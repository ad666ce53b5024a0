/*
 * Uploads a stored event snapshot to the event snapshot endpoint as raw bytes. The caller's
 * headers gain three entries carrying the cloud snapshot index, the event time and the channel id.
 * The local index is exposed as Index and passed as the first base argument, where the other
 * messages pass a constant.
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
    public class MessageStoredSnapshot : Message
    {   
        private const string uid = "A1AA0E13-6A98-4668-B369-F7CE6B280167";
        private const string InitAddr = "api/v1/event/snapshot";
        private readonly byte[] _content;

        public int Index { get; }

        public override string ApiAddress => InitAddr;
        public override IReadOnlyDictionary<string, string> Headers { get; }
        public MessageStoredSnapshot(string channelId, 
            byte[] content,
            DateTime time,
            int index,
            string cloudIndex,
            string cloudTime,
            string baseAddress,
            IReadOnlyDictionary<string, string> headers, string id = null) : base(index.ToString(), id, baseAddress)
        {
            Index = index;
            // If any of these three keys is already present in headers, ToDictionary throws
            // ArgumentException.
            Headers = headers.Concat(new KeyValuePair<string, string>[] {
                new KeyValuePair<string, string>("X-Snapshot", cloudIndex),
                new KeyValuePair<string, string>("X-EventTime", cloudTime),
                new KeyValuePair<string, string>("X-Channel", channelId)
            }).ToDictionary(it => it.Key, it => it.Value);
            // A null payload becomes an empty array, so the body and GetStringContent still work.
            _content = content ?? new byte[0];
        }

        protected override HttpContent GetContent(byte[] key)
        {
            return new ByteArrayContent(_content);
        }

        public override string GetStringContent()
        {
            // Index and byte length are joined as text; for example, index 12 with 345 bytes gives
            // "12345".
            return $"{Index}{_content.Length}";
        }

        protected override string GetLog()
        {
            return GetIfDebugLog("MessageStoredSnapshot send");
        }
    }
}
