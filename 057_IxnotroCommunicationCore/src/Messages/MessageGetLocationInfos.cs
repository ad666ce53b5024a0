/*
 * Asks api/v1/location/info for location details, sending an encrypted default RequestLocationInfo
 * as the body.
 */
using Ixnotro.Common.Utils;
using Ixnotro.Communication.Core.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;

namespace Ixnotro.Communication.Core.Messages
    {
    class MessageGetLocationInfos : Message
        {
        /// <summary>
        /// Passed as UniqueGroupId to every instance, grouping them under one id.
        /// </summary>
        private const string uid = "3C59E471-F318-4402-BBE6-22958AAC41E9";
        private const string Addr = "api/v1/location/info";


        public override string ApiAddress => Addr;

        public override IReadOnlyDictionary<string, string> Headers { get; }

        /// <summary>
        /// Headers pass through unchanged, so encoded sends need X-Location and X-Client in them.
        /// </summary>
        public MessageGetLocationInfos(string baseAddress, IReadOnlyDictionary<string, string> headers, string id = null)
            : base(uid, id, baseAddress)
            {
            Headers = headers;
            }

        protected override HttpContent GetContent(byte[] key)
            {
            // Serialized fresh on each send.
            return new StringContent(AesCryptEx.EncryptAes(JsonConvert.SerializeObject(new RequestLocationInfo()), key));
            }

        protected override string GetLog()
            {
            return GetIfDebugLog("MessageGetLocationInfos:   api/v1/location/info");
            }

        /// <summary>
        /// Empty for every instance.
        /// </summary>
        public override string GetStringContent() => "";
        }
    }
