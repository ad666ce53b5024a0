/*
 * Uploads a stored event snapshot as raw bytes. The cloud index, cloud time and channel go out as
 * X-Snapshot, X-EventTime and X-Channel headers on a copy of the given headers. Index is used only
 * in the log line.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Linq;
using Newtonsoft.Json;

namespace Ixnotro.Communication.Messages
{
    public class MessageStoredSnapshot : Message
    {
        private const string uid = "A1AA0E13-6A98-4668-B369-F7CE6B280167";
        private const string InitAddr = "api/v1/event/snapshot";
        readonly byte[] _content;

        public int Index { get; }

        public override string ApiAddress => InitAddr;
        public override IReadOnlyDictionary<string, string> Headers { get; }

        public MessageStoredSnapshot(string channelId, byte[] content,
            DateTime time, int index, string cloudIndex, string cloudTime,
            string baseAddress, IReadOnlyDictionary<string, string> headers, string id = null)
            : base(Guid.Parse(uid), id, baseAddress)
        {
            Index = index;
            // ToDictionary throws if the given headers already contain one of these three names.
            this.Headers = headers.Concat(new[] { new KeyValuePair<string, string>("X-Snapshot", cloudIndex),
                            new KeyValuePair<string, string>("X-EventTime", cloudTime),
                            new KeyValuePair<string, string>("X-Channel", channelId)
                            }).ToDictionary((it) => it.Key, (it => it.Value)); 

            // A null payload becomes an empty array, so ByteArrayContent, which rejects null,
            // still gets a body.
            this._content = content ?? new byte[] { } ;
        }

        protected override HttpContent GetContent(byte[] key) => new ByteArrayContent(_content);

        /// <summary>
        /// Base64 of the payload, so the duplicate check compares the whole byte content.
        /// </summary>
        public override string GetStringContent() => JsonConvert.SerializeObject(_content);

        protected override string GetLog() => $"Set stored snapshot done index: {Index}";
        protected override HttpContent GetContent() => throw new NotImplementedException();
    }
}
