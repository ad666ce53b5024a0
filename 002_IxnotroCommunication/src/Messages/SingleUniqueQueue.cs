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
        /// Drops every queued message of the same group before adding, so at most the newest per
        /// group waits. Guid.Empty groups are exempt.
        /// </summary>
        public override void SendMessage(Message msg)
        {
            lock (_sync)
            {
                if (msg.UniqueGroupId != Guid.Empty)
                    _queue.Remove((m) => m.UniqueGroupId == msg.UniqueGroupId);
            }

            // Called outside the lock, so the base dedup check may still reject the new message
            // after the older ones were removed.
            base.SendMessage(msg);
        }
    }
}
