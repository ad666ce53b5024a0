/*
 * Requests channel info from api/v2/channels/info; the class is internal to this assembly.
 */
using Ixnotro.Communication.Core.Models;
using Ixnotro.Common.Utils;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;

namespace Ixnotro.Communication.Core.Messages
    {
    class MessageChannelsPayment : Message
        {
        private const string uid = "7AA0C382-73D6-482D-BCAE-A702ADC55020";
        private const string Addr = "api/v2/channels/info";

        public override string ApiAddress => Addr;

        public override IReadOnlyDictionary<string, string> Headers { get;  }

        /// <summary>
        /// Only the base address, headers and id vary between instances.
        /// </summary>
        public MessageChannelsPayment(string baseAddress, IReadOnlyDictionary<string, string> headers, string id = null)
            : base(uid, id, baseAddress)
            {
            Headers = headers;
            }

        protected override HttpContent GetContent(byte[] key)
            {
            // The body is a new, default RequestChannelPayment on each send, so the request
            // carries no caller data beyond its headers.
            return new StringContent(AesCryptEx.EncryptAes(JsonConvert.SerializeObject(new RequestChannelPayment()), key));
            }

        /// <summary>
        /// Empty string, unlike the GUID returned by data-carrying messages.
        /// </summary>
        public override string GetStringContent() => "";

        protected override string GetLog()
            {
            return GetIfDebugLog("Channels payment.");
            }
        }
    }
