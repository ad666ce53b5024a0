/*
 * Wraps a raw byte payload as a message for the location logs endpoint, sending the bytes
 * unchanged as the HTTP body along with the caller's headers. The key handed to GetContent is not
 * used, so the payload is sent as given.
 */
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;

namespace Ixnotro.Communication.Core.Messages
{
    public class MessageLogs : Message
    {   
        private const string uid = "2F6C1B22-F4C4-4FAC-9221-5E7F36BAA8C4";
        private const string InitAddr = "api/v1/location/logs";

        private readonly byte[] _content;
        
        public override string ApiAddress => InitAddr;
        public override IReadOnlyDictionary<string, string> Headers { get; }

        public MessageLogs(byte[] content, 
            string baseAddress, 
            IReadOnlyDictionary<string, string> headers, 
            string id = null) : base(uid, id, baseAddress)
        {
            Headers = headers;
            _content = content;
        }

        protected override HttpContent GetContent(byte[] key)
        {
            return new ByteArrayContent(_content);
        }

        public override string GetStringContent()
        {
            // Json.NET writes a byte array as one Base64 string, so two payloads with equal bytes
            // give equal text here.
            return JsonConvert.SerializeObject(_content);
        }

        protected override string GetLog()
        {
            return "Send logs";
        }
    }
}
