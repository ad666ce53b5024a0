/*
 * Queue contract: SendMessage takes messages, Run(threadsNum) streams response models, and
 * ResetCache takes a Guid.
 */
using System;
using Ixnotro.Communication.Models;

namespace Ixnotro.Communication.Messages
{
    public interface ISingleMessageQueue
    {
        void SendMessage(Message msg);

        IObservable<MessageResponseModel> Run(int threadsNum);

        void ResetCache(Guid guid);
    }
}
