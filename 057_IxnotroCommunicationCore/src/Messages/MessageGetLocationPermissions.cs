/*
 * Requests location data from api/v1/location/data; the body is a default
 * RequestLocationPermissions, serialized and encrypted on each send.
 */
using Ixnotro.Communication.Core.Models;
using Ixnotro.Common.Utils;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;

namespace Ixnotro.Communication.Core.Messages
    {
    class MessageGetLocationPermissions : Message
        {
        private const string uid = "99945B13-0563-41C4-9E37-AF5F62B2CBA6";
        private const string Addr = "api/v1/location/data";

        public override string ApiAddress => Addr;

        public override IReadOnlyDictionary<string, string> Headers { get; }

        /// <summary>
        /// Takes the headers as they are; with the base's Encoded default, they must hold
        /// X-Location and X-Client.
        /// </summary>
        public MessageGetLocationPermissions(string baseAddress, IReadOnlyDictionary<string, string> headers, string id = null)
            : base(uid, id, baseAddress)
            {
            Headers = headers;
            }

        protected override HttpContent GetContent(byte[] key)
            {
            return new StringContent(AesCryptEx.EncryptAes(JsonConvert.SerializeObject(new RequestLocationPermissions()), key));
            }

        protected override string GetLog()
            {
            // Non-null, so every send of this message is logged.
            return GetIfDebugLog("Sending get location permissions");
            }

        public override string GetStringContent() => "";
        }
    }
