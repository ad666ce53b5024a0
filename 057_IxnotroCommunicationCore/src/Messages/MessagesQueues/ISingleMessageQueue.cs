using Ixnotro.Communication.Core.Models;
using System;

namespace Ixnotro.Communication.Core.Messages.MessagesQueues
{
    /// <summary>
    /// A single-message sending queue; Run exposes server replies as an observable stream.
    /// </summary>
    public interface ISingleMessageQueue
    {
        int Count { get; }

        void SendMessage(Message msg);

        /// <summary>
        /// Emits one response model per reply, carrying the result code from the server.
        /// </summary>
        IObservable<MessageResponseModel> Run();

        /// <summary>
        /// Method used for sequansing messages
        /// </summary>
        /// <param name="guid">Message Guid that can be replaced</param>
        void ResetCache(string guid);
    }
}
