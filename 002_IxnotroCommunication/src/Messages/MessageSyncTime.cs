/*
 * Requests server time with an empty string body from both GetContent overloads, so it can be sent
 * with or without a key. It passes a null id to the base.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace Ixnotro.Communication.Messages
{
    public class MessageSyncTime : Message
    {
        private const string uid = "9368FDE8-058B-4D96-B4A4-A1FF8AC7CE60";
        private const string InitAddr = "api/v1/location/sync_time";

        public override string ApiAddress => InitAddr;
        /// <summary>
        /// The constructor runs after this initializer, so the passed headers replace the empty
        /// dictionary.
        /// </summary>
        public override IReadOnlyDictionary<string, string> Headers { get; }  = new Dictionary<string, string>();

        public MessageSyncTime(string baseAddress, IReadOnlyDictionary<string, string> headers)
            : base(Guid.Parse(uid), null, baseAddress: baseAddress)
        {
            this.Headers = headers;
        }

        protected override HttpContent GetContent(byte[] key) => new StringContent("");

        protected override HttpContent GetContent() => new StringContent("");

        public override string GetStringContent() => Guid.NewGuid().ToString();

        protected override string GetLog() => null;
    }
}
