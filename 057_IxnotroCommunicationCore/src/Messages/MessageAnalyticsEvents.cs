/*
 * Posts an encrypted analytics batch for one channel, first to the event endpoint and, after
 * UpdateCache, to the cache endpoint.
 */
using Ixnotro.Communication.Core.Models;
using Ixnotro.Common.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace Ixnotro.Communication.Core.Messages
    {
    public class MessageAnalyticsEvents : Message
        {
        public const string uid = "9F789D30-AE4B-474A-8600-E7650D348826";

        private readonly string _chanId;
        private const string Addr = "api/v2/event";
        private const string Addr_cache = "api/v2/cache_event";

        /// <summary>
        /// Read on every send, so a message switched by UpdateCache goes to api/v2/cache_event from
        /// its next attempt on; nothing switches it back.
        /// </summary>
        public override string ApiAddress => _cached ? Addr_cache : Addr;

        public override IReadOnlyDictionary<string, string> Headers { get; }

        public RequestAnalytics Content { get; }

        public MessageAnalyticsEvents(string chanId, RequestAnalytics content, string baseAddress, IReadOnlyDictionary<string, string> headers, HeaderBuilder hbuilder, string id = null)
            : base(uid, id, baseAddress)
            {
            _chanId = chanId;
            // Incoming X-Channel and event-pack headers are dropped before the fresh ones are
            // appended; otherwise ToDictionary would throw on a duplicate key. GetXEventPack runs
            // once, here, not per send.
            Headers = headers.Where(i => i.Key != "X-Channel")
                .Where(i => i.Key != HeaderBuilder.ConstXEventPack)
                .Concat(new[]
                {
                new KeyValuePair<string, string>("X-Channel", chanId), 
                new KeyValuePair<string, string>(HeaderBuilder.ConstXEventPack, hbuilder.GetXEventPack())
                }).ToDictionary(i=>i.Key, i=>i.Value);
            Content = content;
            }

        private bool _cached = false;

        public override void UpdateCache()
            {
            base.UpdateCache();
            _cached = true;
            }

        protected override HttpContent GetContent(byte[] key)
            {
            return new StringContent(AesCryptEx.EncryptAes(JsonConvert.SerializeObject(Content), key));
            }

        protected override string GetLog()
            {
            return GetIfDebugLog($"is cached: {_cached} addr: {ApiAddress}");
            }

        /// <summary>
        /// A fresh GUID each call, so no two calls return the same text.
        /// </summary>
        public override string GetStringContent() => Guid.NewGuid().ToString();
        }
    }
