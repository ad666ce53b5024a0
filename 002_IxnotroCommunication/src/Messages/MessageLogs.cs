/*
 * Uploads a log payload as raw bytes to the location logs path. The body is not encrypted, and the
 * key argument is ignored.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

using Newtonsoft.Json;

namespace Ixnotro.Communication.Messages
{
    public class MessageLogs : Message
    {
        private const string uid = "2F6C1B22-F4C4-4FAC-9221-5E7F36BAA8C4";
        private const string InitAddr = "api/v1/location/logs";
        readonly byte[] _content;

        public override string ApiAddress => InitAddr;
        public override IReadOnlyDictionary<string, string> Headers { get; }

        public MessageLogs(byte[] content,
            string baseAddress, IReadOnlyDictionary<string, string> headers, string id = null)
            : base(Guid.Parse(uid), id, baseAddress)
        {
            this.Headers = headers;
            _content = content;
        }

        protected override HttpContent GetContent(byte[] key) => new ByteArrayContent(_content);

        /// <summary>
        /// Newtonsoft writes a byte array as one base64 string, so the queue's duplicate check
        /// compares the whole payload. Identical log bytes for the same group are not queued twice.
        /// </summary>
        public override string GetStringContent() => JsonConvert.SerializeObject(_content);

        protected override string GetLog() => "Send logs";
        protected override HttpContent GetContent() => throw new NotImplementedException();
    }
}
