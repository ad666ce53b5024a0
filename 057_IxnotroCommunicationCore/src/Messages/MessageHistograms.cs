/*
 * Sends histogram data, RequestHistograms, to api/v1/histogram as encrypted JSON and builds a
 * per-source text dump for the send log.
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
    public class MessageHistograms : Message
        {
        public const string uid = "90B3E261-1A44-47AD-ADD0-9B2E5C6BC56A";
        private const string Addr = "api/v1/histogram";


        public override string ApiAddress => Addr;

        public override IReadOnlyDictionary<string, string> Headers { get; }

        public RequestHistograms Content { get; }

        public MessageHistograms(RequestHistograms content, string baseAddress, IReadOnlyDictionary<string, string> headers, HeaderBuilder hbuilder, string id = null)
            : base(uid, id, baseAddress)
            {
            // Replaces any incoming event-pack header with a value taken once here from
            // GetXEventPack; filtering first keeps ToDictionary from failing on a duplicate key.
            Headers = headers.Where(i=> i.Key != HeaderBuilder.ConstXEventPack).Concat(new KeyValuePair<string, string>[] { new KeyValuePair<string, string>(HeaderBuilder.ConstXEventPack, hbuilder.GetXEventPack()) }).ToDictionary(i=>i.Key, i=>i.Value);
            Content = content;
            }

        protected override HttpContent GetContent(byte[] key)
            {
            return new StringContent(AesCryptEx.EncryptAes(JsonConvert.SerializeObject(Content), key));
            }

        protected override string GetLog()
            {
            var time = Content.origin_time;
            // One block per source: for id "s1" with counting [1, 2] and lifetime [5], the block
            // is NewLine, "Rule: ", NewLine, "s1", NewLine, "counting: 1 | 2", NewLine, "lifetime:
            // 5".
            var IEnumerable = Content.sources.Select(i =>
            {
                var sId = i.source_id;
                var cd = string.Join(" | ", i.counting_data);
                var ld = string.Join(" | ", i.lifetime_data);

                return
                    Environment.NewLine +
                    $"Rule: " +
                    Environment.NewLine +
                    sId +
                    Environment.NewLine +
                    $"counting: " +
                    cd +
                    Environment.NewLine +
                    $"lifetime: " +
                    ld;
            });

            // Blocks are joined by NewLine; a payload with no sources gives an empty string, which
            // is still prefixed by GetIfDebugLog.
            string str = string.Join(Environment.NewLine, IEnumerable);

            return GetIfDebugLog(str);
            }

        /// <summary>
        /// Fresh GUID each call.
        /// </summary>
        public override string GetStringContent() => Guid.NewGuid().ToString();
        }
    }
