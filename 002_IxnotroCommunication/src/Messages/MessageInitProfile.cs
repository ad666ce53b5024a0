/*
 * Describes the channel profile request, which sends RequestProfileInit as AES-encrypted JSON and
 * also exposes an AI-support flag. Unlike most messages, it reads failed responses itself.
 * NotifyError parses the body, publishes accepted responses to SubjResponse and returns whether
 * the message is done, dropped or restarted.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;

using Loggers;
using Ixnotro.Communication.Models;
using Ixnotro.Common.Utils;

namespace Ixnotro.Communication.Messages
{
    public class MessageInitProfile : Message, IChannelMessage
    {
        public const string uid = "BD9D5AD7-3F64-4B72-AD64-FB81FC5ECB7F";
        readonly RequestProfileInit _content;

        private const string InitAddr = "api/v2/channel/profile";

        public override string ApiAddress => InitAddr;
        public override IReadOnlyDictionary<string, string> Headers { get;  }

        public string ChannelId => _content?.id;
        /// <summary>
        /// Set once in the constructor and not part of the request body.
        /// </summary>
        public bool SupportsAi { get; }

        public MessageInitProfile(bool supportsAi, 
            RequestProfileInit content,
            string baseAddress, IReadOnlyDictionary<string, string> headers, string id = null)
            : base(Guid.Parse(uid), id, baseAddress)
        {
            SupportsAi = supportsAi;
            this.Headers = headers;

            _content = content;
        }
        protected override HttpContent GetContent(byte[] key) => new StringContent(AesCryptEx.EncryptAes(JsonConvert.SerializeObject(_content), key));

        protected override MessageSendResult NotifyError(string respStr)
        {
            try
            {
                // Code 0 and code 5 both publish the parsed response, and 0 returns Done while 5
                // returns Drop. Any other code returns Restart without publishing anything.
                var r = JsonConvert.DeserializeObject<Response>(respStr);

                if (r.code == 0)
                {
                    SubjResponse.OnNext(new ResponseModel(r, respStr));

                    return MessageSendResult.Done;
                }

                if (r.code == 5)
                {
                    SubjResponse.OnNext(new ResponseModel(r, respStr));

                    return MessageSendResult.Drop;
                }

                return MessageSendResult.Restart;
            }
            catch (Exception e)
            {
                // Unparsable text is logged and falls through to Done. So is a body that
                // deserializes to null, because it throws on r.code.
                LoggerEx.Log(e, respStr);
            }

            return MessageSendResult.Done;
        }

        protected override string GetLog() => null;

        protected override HttpContent GetContent() => throw new NotImplementedException();

        public override string GetStringContent()=> JsonConvert.SerializeObject(_content);
    }
}
