/*
 * Message that uploads raw snapshot bytes to the snapshot event endpoint. It adds snapshot,
 * event-time and channel headers to the headers passed in, and on error reports a response and
 * stops without retrying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Ixnotro.Communication.Models;

namespace Ixnotro.Communication.Messages
{
    class SetStoredSnapshot : Message
    {
        private const string InitAddr = "api/v1/event/snapshot";

        private readonly byte[] _content;

        public override string ApiAddress => InitAddr;
        public override IReadOnlyDictionary<string, string> Headers { get; }

        public SetStoredSnapshot(
            string channelId, 
            byte[] content,
            DateTime time,
            string cloudIndex,
            string cloudTime, 
            string baseAddress, 
            IReadOnlyDictionary<string, string> headers,
            string id = null) : base(id, baseAddress)
        {
            // ToDictionary throws if the passed headers already contain X-Snapshot, X-EventTime or
            // X-Channel.
            Headers = headers.Concat(new[]
            {
                new KeyValuePair<string, string>("X-Snapshot",cloudIndex),
                new KeyValuePair<string, string>("X-EventTime",cloudTime),
                new KeyValuePair<string, string>("X-Channel",channelId),
            })
                .ToDictionary(it => it.Key, it => it.Value);
            // A null content becomes an empty body instead of failing when the content is built.
            _content = content ?? new byte[0];
        }

        protected override HttpContent GetContent(byte[] key)
        {
            return new ByteArrayContent(_content);
        }

        /// <summary>
        /// Publishes a response built from an empty Response and returns Done, so the queue drops
        /// the message instead of restarting it.
        /// </summary>
        protected override MessageSendResult NotifyError(string error)
        {
            var resp = new Response();
            SubjResponse.OnNext(new ResponseModel(resp, ""));

            return MessageSendResult.Done;
        }

        protected override string GetLog()
        {
            return "Set stored snapshot";
        }
    }
}
