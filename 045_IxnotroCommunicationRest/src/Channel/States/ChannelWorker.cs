/*
 * Abstract base for the channel state workers: a subclass's Run emits the channel state to move to
 * next, and any outcome it reports through SetResult is held for ObserveResult subscribers.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using Ixnotro.Communication.Core.Models;
using Ixnotro.Communication.Rest.Location.States;
using Ixnotro.Communication.Rest.Results;
using ChannelWorkerResult = Ixnotro.Communication.Rest.Results.ChannelWorkerResult;

namespace Ixnotro.Communication.Rest.Channel.States
{
    internal abstract class ChannelWorker
    {
        public enum ChannelState
        {
            StopState = 0,
            StartState,
            PaymentCheckState,
            ErrorState,
            WaitSynchronization
        }


        public abstract IObservable<ChannelState> Run(IScheduler dataCtx,
                                                      ChannelData locationData);

        public IObservable<ChannelWorkerResult.Result> ObserveResult => _subjResult;

        /// <summary>
        /// Replays the last result, so a subscriber arriving after SetResult still receives it,
        /// even one set during an earlier run of the same worker.
        /// </summary>
        private readonly ISubject<ChannelWorkerResult.Result> _subjResult = new ReplaySubject<ChannelWorkerResult.Result>(1);

        protected void SetResult(ChannelWorkerResult.Result res)
        {
            _subjResult.OnNext(res);
        }
        
    }
}
