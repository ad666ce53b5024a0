/*
 * Three messages that upload analytics data, each posting its Content as JSON encrypted with the
 * send key: histograms go to api/v1/histogram, heat maps to api/v1/heatmap and counted events to
 * api/v2/event. Each type has its own fixed group Guid and supports only encoded sending. The
 * event message also adds channel and pack-time headers, and all three build log text from their
 * content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Ixnotro.Common.Utils;
using Ixnotro.Communication.Models;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using UtilsCommon;

namespace Ixnotro.Communication.Messages
{
    public class MessageHistograms : Message
    {
        private const string uid = "90B3E261-1A44-47AD-ADD0-9B2E5C6BC56A";
        private const string Addr = "api/v1/histogram";
        public override string ApiAddress => Addr;

        public override IReadOnlyDictionary<string, string> Headers { get; }

        public RequestHistograms Content { get; }

        public MessageHistograms(RequestHistograms content, string baseAddress, IReadOnlyDictionary<string, string> headers, string id = null)
            : base(Guid.Parse(uid), id, baseAddress)
        {
            this.Headers = headers;
            Content = content;
        }

        protected override HttpContent GetContent(byte[] key)
        {
            return new StringContent(JsonConvert.SerializeObject(Content).EncryptAes(key));
        }

        protected override string GetLog()
        {
            // The null-conditional keeps a null Content from throwing; the log is then only the
            // prefix.
            return "Histogram.  " + Environment.NewLine + Content?.SerializeJson();
        }

        public override string GetStringContent()
        {
            // Like the other two types here, returns a new Guid string on each call rather than
            // the content.
            return Guid.NewGuid().ToString();
        }

        protected override HttpContent GetContent()
        {
            throw new NotSupportedException();
        }
    }

    public class MessageHeatMap : Message
    {
        private const string uid = "E6C393A8-9A2C-48EF-980C-D2B9E800C0BF";
        private const string Addr = "api/v1/heatmap";
        public override string ApiAddress => Addr;

        public override IReadOnlyDictionary<string, string> Headers { get; }

        public RequestHeatmap Content { get; }

        public MessageHeatMap(RequestHeatmap content, string baseAddress, IReadOnlyDictionary<string, string> headers, string id = null)
            : base(Guid.Parse(uid), id, baseAddress)
        {
            this.Headers = headers;
            Content = content;
        }

        protected override HttpContent GetContent(byte[] key)
        {
            return new StringContent(JsonConvert.SerializeObject(Content).EncryptAes(key));
        }

        protected override string GetLog()
        {
            // Reads channel_id, x_cells and y_cells from Content for the console log.
            return $"Heatmap.  {Content.channel_id}  {Content.x_cells}  {Content.y_cells}";
        }

        public override string GetStringContent()
        {
            return Guid.NewGuid().ToString();
        }

        protected override HttpContent GetContent()
        {
            throw new NotSupportedException();
        }
    }

    public class MessageAnalyticsEvents : Message
    {
        private const string uid = "9F789D30-AE4B-474A-8600-E7650D348826";
        /// <summary>
        /// Holds the same value that goes into the X-Channel header.
        /// </summary>
        private readonly string _chanId;
        private const string Addr = "api/v2/event";
        public override string ApiAddress => Addr;

        public override IReadOnlyDictionary<string, string> Headers { get; }
        public RequestAnalytics Content { get; }

        public MessageAnalyticsEvents(string chanId, RequestAnalytics content, string baseAddress, IReadOnlyDictionary<string, string> headers, string id = null)
            : base(Guid.Parse(uid), id, baseAddress)
        {
            _chanId = chanId;
            // Extends the caller's headers with X-Channel and X-EventPack; ToDictionary throws if
            // the caller already supplied either key. X-EventPack is the POSIX time at
            // construction, so it stays fixed across retries while X-Nonce changes on each send.
            this.Headers = headers.Concat(new KeyValuePair<string, string>[]
                    {
                        new KeyValuePair<string, string>("X-Channel", chanId),
                        new KeyValuePair<string, string>("X-EventPack", ConverterEx.GetPosix(DateTime.UtcNow).ToString())
                    })
                .ToDictionary(i => i.Key, i => i.Value);
            Content = content;
        }

        protected override HttpContent GetContent(byte[] key)
        {
            return new StringContent(JsonConvert.SerializeObject(Content).EncryptAes(key));
        }

        protected override string GetLog()
        {
            // Writes one line per counter, e.g. key 5 with value 12 gives "RULE ID: 5   COUNT:
            // 12". With no counters there is no log, and SendInternalSync skips console output.
            if (Content.counters.Count > 0)
            {
                var str = string.Join(Environment.NewLine,
                Content.counters.Select(i => $"RULE ID: {i.Key}   COUNT: {i.Value}"));
                return Environment.NewLine + str;
            }


            return null;
        }

        public override string GetStringContent()
        {
            return Guid.NewGuid().ToString();
        }

        protected override HttpContent GetContent()
        {
            throw new NotSupportedException();
        }
    }
}
