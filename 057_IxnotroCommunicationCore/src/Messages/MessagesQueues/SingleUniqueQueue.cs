using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reactive.Subjects;
using Loggers;
using Newtonsoft.Json;
using UtilsCommon;
using UtilsDisposables;
using Ixnotro.Communication.Core.Models;

namespace Ixnotro.Communication.Core.Messages.MessagesQueues
{
    public class SingleUniqueQueue : SingleQueue
    {

        public SingleUniqueQueue(HttpClient http, int queueLength, ResponseCodes[] resendOn, QType type = QType.COMMON) : base(http, queueLength, resendOn, type)
        {
        }

        /// <summary>
        /// Any queued message from the same group with other content is replaced by the newer one,
        /// unless the group id is the empty Guid.
        /// </summary>
        public override void SendMessage(Message msg)
        {
            lock (_sync)
            {
                var uid = msg.UniqueGroupId;

                if (uid != Guid.Empty.ToString())
                {
                    _queue.Remove(m => m.UniqueGroupId == msg.UniqueGroupId && m.GetStringContent() != msg.GetStringContent());
                }
            }

            // A queued message with equal content is kept, so the group still has one waiting even
            // when the base duplicate-content check ignores the new message.
            base.SendMessage(msg);
        }
    }

    public static class TypedResponceUtil
    {
        public static MessageResponseModel GetTypedResponce(Message msg, ResponseModel res)
        {
            // The result of a WRONG_CHANNEL_PROFILE response is parsed as a map from string keys
            // to int arrays. This assumes the response is a Response with a non-null result.
            if (res.Response.Code == ResponseCodes.WRONG_CHANNEL_PROFILE)
            {
                var resp = res.Response as Response;
                var data = JsonConvert.DeserializeObject<Dictionary<string, int[]>>(resp.result.ToString());
                var rm = new ResponseModel(new ResponseWrongPreset()
                {
                    code = (int)res.Response.Code,
                    msg = resp.msg,
                    result = data,
                }, res.RowResponse);
                return new MessageResponseModel(msg, rm);
            }

            return new MessageResponseModel(msg, res);
        }
    }
}
