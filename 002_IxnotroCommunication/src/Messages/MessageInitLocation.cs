/*
 * Describes the location initialization request. RequestLocationInit is serialized to JSON,
 * AES-encrypted with the key given to GetContent and posted to the v2 location init path.
 * GetStringContent returns the plain JSON, which SingleQueue compares to skip re-queuing identical
 * content for the same group.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;

using Newtonsoft.Json;

using Ixnotro.Communication.Models;
using Ixnotro.Common.Utils;


namespace Ixnotro.Communication.Messages
{
    public class MessageInitLocation : Message
    {
        private const string uid = "8914CFC0-603B-4405-968D-E5F32066224F";
        private const string InitAddr = "api/v2/location/init";

        readonly RequestLocationInit _content;

        public override string ApiAddress => InitAddr;
        public override IReadOnlyDictionary<string, string> Headers { get; }

        public MessageInitLocation(RequestLocationInit content,
            string baseAddress, IReadOnlyDictionary<string, string> headers, string id = null)
            : base(Guid.Parse(uid), id, baseAddress)
        {
            this.Headers = headers;

            _content = content;
        }

        /// <summary>
        /// The key is used only here, because the keyless overload throws.
        /// </summary>
        protected override HttpContent GetContent(byte[] key) => new StringContent(AesCryptEx.EncryptAes(JsonConvert.SerializeObject(_content), key));

        /// <summary>
        /// Logs the full unencrypted request JSON after a header line.
        /// </summary>
        protected override string GetLog() => "Init location" + Environment.NewLine + JsonConvert.SerializeObject(_content);
        protected override HttpContent GetContent() => throw new NotImplementedException();

        public override string GetStringContent()=> JsonConvert.SerializeObject(_content);
    }
}
