/*
 * Initializes a location by posting a RequestLocationInit to api/v2/location/init; the same JSON
 * feeds the body, the log and GetStringContent.
 */
using Ixnotro.Communication.Core.Models;
using Ixnotro.Common.Utils;
using Loggers;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;

namespace Ixnotro.Communication.Core.Messages
    {
    public class MessageInitLocation : Message
        {
        private const string uid = "8914CFC0-603B-4405-968D-E5F32066224F";
        private const string InitAddr = "api/v2/location/init";
        private readonly RequestLocationInit _content;

        public override string ApiAddress => InitAddr;
        public override IReadOnlyDictionary<string, string> Headers { get; }

        public MessageInitLocation(RequestLocationInit content, string baseAddress, IReadOnlyDictionary<string, string> headers, string id = null) 
            : base(uid, id, baseAddress)
            {
            Headers = headers;
            _content = content;
            }

        /// <summary>
        /// The plain JSON is logged at debug level before encryption, so each send leaves the
        /// unencrypted payload in the log.
        /// </summary>
        protected override HttpContent GetContent(byte[] key)
            {
            var res = JsonConvert.SerializeObject(_content);
            res.LogDebug1();
            return new StringContent(AesCryptEx.EncryptAes(res, key));
            }

        /// <summary>
        /// Serializes the payload a second time for the send log line.
        /// </summary>
        protected override string GetLog() => GetIfDebugLog($"Init location" + System.Environment.NewLine + JsonConvert.SerializeObject(_content));

        /// <summary>
        /// The same content gives the same string, unlike the GUID-based messages.
        /// </summary>
        public override string GetStringContent()
            {
            return JsonConvert.SerializeObject(_content);
            }
        }
    }
