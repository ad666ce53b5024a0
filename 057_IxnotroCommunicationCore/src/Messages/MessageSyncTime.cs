/*
 * Requests a time sync from the location sync_time endpoint; both GetContent overloads return an
 * empty string body, so the key is not used. The id given to the base is always null, and the
 * content text is a fresh Guid per call, so queues never treat two sync requests as duplicates.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Ixnotro.Common.Utils;
using Ixnotro.Communication.Core.Models;
using Newtonsoft.Json;

namespace Ixnotro.Communication.Core.Messages
{
    public class MessageSyncTime : Message
    {   
        private const string uid = "9368FDE8-058B-4D96-B4A4-A1FF8AC7CE60";
        private const string InitAddr = "api/v1/location/sync_time";
        public override string ApiAddress => InitAddr;
        public override IReadOnlyDictionary<string, string> Headers { get; } = new Dictionary<string, string>();

        public MessageSyncTime(string baseAddress, IReadOnlyDictionary<string, string> headers) : base(uid, null, baseAddress)
        {
            // This replaces the empty dictionary from the initializer, so a null headers argument
            // leaves Headers null.
            Headers = headers;
        }

        protected override HttpContent GetContent(byte[] key)
        {
            return new StringContent("");
        }

        protected override HttpContent GetContent()
        {
            return new StringContent("");
        }

        public override string GetStringContent()
        {
            return Guid.NewGuid().ToString();
        }

        protected override string GetLog()
        {
            return GetIfDebugLog("MessageSyncTime   api/v1/location/sync_time");
        }       
    }
}
