/*
 * Sends one heatmap payload, RequestHeatmap, to api/v1/heatmap as encrypted JSON, with a fresh
 * event-pack header.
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
    public class MessageHeatMap : Message
        {
        public const string uid = "E6C393A8-9A2C-48EF-980C-D2B9E800C0BF";
        private const string Addr = "api/v1/heatmap";


        public override string ApiAddress => Addr;

        public override IReadOnlyDictionary<string, string> Headers { get; }

        public RequestHeatmap Content { get; }

        public MessageHeatMap(RequestHeatmap content, string baseAddress, IReadOnlyDictionary<string, string> headers, HeaderBuilder hbuilder, string id = null)
            : base(uid, id, baseAddress)
            {
            // The caller's event-pack header is filtered out before the new one from GetXEventPack
            // is appended, which avoids a duplicate-key ArgumentException in ToDictionary; the
            // value is fixed at construction.
            Headers = headers.Where(i => i.Key != HeaderBuilder.ConstXEventPack).Concat(new KeyValuePair<string, string>[] { new KeyValuePair<string, string>(HeaderBuilder.ConstXEventPack, hbuilder.GetXEventPack()) }).ToDictionary(i => i.Key, i => i.Value);
            Content = content;
            }

        protected override HttpContent GetContent(byte[] key)
            {
            return new StringContent(AesCryptEx.EncryptAes(JsonConvert.SerializeObject(Content), key));
            }

        protected override string GetLog()
            {
            // Reads Content directly, so a null Content throws here inside SendInternal and
            // SendAsync reports code -1.
            return GetIfDebugLog($"Heatmap.  {Content.channel_id}  {Content.x_cells}  {Content.y_cells}");
            }

        /// <summary>
        /// New GUID per call.
        /// </summary>
        public override string GetStringContent() => Guid.NewGuid().ToString();
        }
    }
