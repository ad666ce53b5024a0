/*
 * Posts a channel profile, RequestProfileInit, to api/v3/channel/profile as encrypted JSON and
 * overrides NotifyError to choose the outcome from the server's reply code.
 */
using Ixnotro.Communication.Core.Models;
using Newtonsoft.Json;
using Loggers;
using System.Collections.Generic;
using System.Net.Http;
using System;
using Ixnotro.Common.Utils;

namespace Ixnotro.Communication.Core.Messages
    {
    public class MessageInitProfile : Message,IChannelMessage
        {
        public const string uid = "BD9D5AD7-3F64-4B72-AD64-FB81FC5ECB7F";
        private const string InitAddr = "api/v3/channel/profile";

        /// <summary>
        /// Stored for callers; the send path here doesn't read it.
        /// </summary>
        public bool SupportsAi { get; }
        private readonly RequestProfileInit _content;

        public override string ApiAddress => InitAddr;
        public override IReadOnlyDictionary<string, string> Headers { get; }

        #region Implementation of IChannelMessage

        public string ChannelId => _content?.id;

        #endregion
        public MessageInitProfile(bool supportsAi,RequestProfileInit content, string baseAddress, IReadOnlyDictionary<string, string> headers,  string id = null) 
            : base(uid, id, baseAddress)
            {
            SupportsAi = supportsAi;
            Headers = headers;
            _content = content;
            }

        protected override HttpContent GetContent(byte[] key)
            {
            return new StringContent(AesCryptEx.EncryptAes(JsonConvert.SerializeObject(_content), key));
            }

        /// <summary>
        /// Parses respStr as Response JSON rather than plain text: code 0 publishes and returns
        /// Done, code 5 publishes and returns Drop, and any other code returns Restart without
        /// publishing. For example, {"code":5} reaches subscribers and drops the message.
        /// </summary>
        protected override MessageSendResult NotifyError(string respStr)
            {
            try
                {
                Response resp = JsonConvert.DeserializeObject<Response>(respStr);

 
                if (resp.code == 0)
                    {
                    SubjResponse.OnNext(new ResponseModel(resp, respStr));
                    return MessageSendResult.Done;
                    }
                
                if (resp.code == 5)
                    {
                    SubjResponse.OnNext(new ResponseModel(resp, respStr));
                    return MessageSendResult.Drop;
                    }
                
                return MessageSendResult.Restart;

                }
            catch (Exception e)
                {
                // Text that isn't JSON of a Response, or a literal null that leaves resp null, is
                // logged here and falls through to Done with nothing published.
                e.Log(respStr);
                }

            return MessageSendResult.Done;
            }

        /// <summary>
        /// Dereferences _content, so a null payload fails the send as code -1.
        /// </summary>
        protected override string GetLog() => GetIfDebugLog($"Init profile id:{_content.id} enable Ai: {_content.profile_type}");

        public override string GetStringContent() => JsonConvert.SerializeObject(_content);
        }
    }
