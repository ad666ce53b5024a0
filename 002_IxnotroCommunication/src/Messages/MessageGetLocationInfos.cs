/*
 * Message that requests api/v1/location/info by posting an empty RequestLocationInfo, serialized
 * and encrypted with the send key. Instances share one fixed group Guid, log nothing and support
 * only encoded sending.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Ixnotro.Common.Utils;
using Ixnotro.Communication.Models;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using UtilsCommon;

namespace Ixnotro.Communication.Messages
{
    internal class MessageGetLocationInfos : Message
    {
        private const string uid = "3C59E471-F318-4402-BBE6-22958AAC41E9";
        private const string Addr = "api/v1/location/info";
        public override string ApiAddress => Addr;
        public override IReadOnlyDictionary<string, string> Headers { get; }

        public MessageGetLocationInfos(string baseAddress, IReadOnlyDictionary<string, string> headers, string id = null)
            : base(Guid.Parse(uid), id, baseAddress)
        {
            this.Headers = headers;
        }

        protected override HttpContent GetContent(byte[] key)
        {
            // A new default request is built for each send, so nothing from the caller goes into
            // the body.
            return new StringContent(JsonConvert.SerializeObject(new RequestLocationInfo()).EncryptAes(key));
        }

        protected override string GetLog()
        {
            return null;
        }

        public override string GetStringContent()
        {
            return "";
        }

        protected override HttpContent GetContent()
        {
            throw new NotSupportedException();
        }
    }
}
