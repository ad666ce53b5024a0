/*
 * Fetches event types from api/v1/event/types with an encrypted, default RequestEventTypes body;
 * the class is internal.
 */
using Ixnotro.Communication.Core.Models;
using Ixnotro.Common.Utils;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.Http;

namespace Ixnotro.Communication.Core.Messages
    {
    class MessageEventInfos : Message
        {
        private const string uid = "988A8E8B-465D-4179-931E-99074C3A3190";
        private const string Addr = "api/v1/event/types";

        public override string ApiAddress => Addr;

        public override IReadOnlyDictionary<string, string> Headers { get; }

        /// <summary>
        /// Instances differ only in address, headers and id; all share this class's uid as
        /// UniqueGroupId.
        /// </summary>
        public MessageEventInfos(string baseAddress, IReadOnlyDictionary<string, string> headers, string id = null)
            : base(uid, id, baseAddress)
            {
            Headers = headers;
            }

        protected override HttpContent GetContent(byte[] key)
            {
            // A new RequestEventTypes per call, serialized and then encrypted with the key from
            // SendInternal.
            return new StringContent(AesCryptEx.EncryptAes(JsonConvert.SerializeObject(new RequestEventTypes()), key));
            }

        protected override string GetLog()
            {
            // Always logged, since GetLog never returns null here.
            return GetIfDebugLog("send; api/v1/event/types");
            }

        public override string GetStringContent() => "";
        }
    }
