/*
 * Uploads a snapshot image as raw, unencrypted bytes to the snapshot path. The channel is named in
 * an X-Channel header added to a copy of the given headers.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Linq;

namespace Ixnotro.Communication.Messages
{
    public class MessageSnapshot : Message
    {
        private const string uid = "492A888D-CE48-4990-936F-2D12D3A32D95";
        private const string InitAddr = "api/v1/snapshot";
        readonly byte[] _content;

        public override string ApiAddress => InitAddr;
        public override IReadOnlyDictionary<string, string> Headers { get; }

        public MessageSnapshot(string channelId,
            byte[] content,
            string baseAddress, IReadOnlyDictionary<string, string> headers, string id = null)
            : base(Guid.Parse(uid), id, baseAddress: baseAddress)
        {
            // Concat needs non-null headers, and ToDictionary throws on a duplicate key, so
            // headers that already hold X-Channel fail here.
            this.Headers = headers.Concat(new[] { new KeyValuePair<string, string>("X-Channel", channelId) }).ToDictionary((it) => it.Key, (it => it.Value));
            _content = content;
        }

        protected override HttpContent GetContent(byte[] key) => new ByteArrayContent(_content);

        protected override string GetLog() => "Set snapshot";

        /// <summary>
        /// A new Guid on each call, so the duplicate check never blocks a snapshot.
        /// </summary>
        public override string GetStringContent() => Guid.NewGuid().ToString();
        protected override HttpContent GetContent() => throw new NotImplementedException();
    }
}
