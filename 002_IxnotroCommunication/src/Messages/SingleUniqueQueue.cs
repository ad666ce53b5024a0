using System;
using System.Net.Http;

using Ixnotro.Communication.Models;


namespace Ixnotro.Communication.Messages
{
    public class SingleUniqueQueue : SingleQueue
    {
        public SingleUniqueQueue(HttpClient http, int queueLength,
                        ResponseCodes[] resendOn,
                        SingleQueue.QType type = SingleQueue.QType.COMMON,
                        string path = null) : base(http, queueLength, resendOn, type, path)
        {
        }

        /// <summary>
        /// Drops every queued message of the same group with other content before adding, so at
        /// most the newest per group waits. Guid.Empty groups are exempt.
        /// </summary>
        public override void SendMessage(Message msg)
        {
            lock (_sync)
            {
                if (msg.UniqueGroupId != Guid.Empty)
                    _queue.Remove((m) => m.UniqueGroupId == msg.UniqueGroupId && m.GetStringContent() != msg.GetStringContent());
            }

            // A queued message with equal content is kept, so the group still has one waiting even
            // when the base dedup check rejects the new message.
            base.SendMessage(msg);
        }
    }
}
