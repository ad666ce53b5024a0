/*
 * Holds the channel in wait-synchronization with cache management running. It emits no state of
 * its own, because the inline subject is referenced nowhere else and so never emits or completes.
 * Cache management is disposed only on unsubscription.
 */
using System;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using IScheduler = System.Reactive.Concurrency.IScheduler;

namespace Ixnotro.Communication.Rest.Channel.States
{
    internal class WaitSyncWorker : ChannelWorker
    {       

        public override IObservable<ChannelState> Run(IScheduler dataCtx, ChannelData data)
        {
            LoggerEx.LogDebug1($"====> {nameof(WaitSyncWorker)}");           
            var c = new CompositeTrack();
            
            c.Add(data.RunCacheManagement());
            
            return new System.Reactive.Subjects.Subject<ChannelState>().FinallySafe(() =>
                {                    
                    c.Dispose();
                    
                }, (e) =>
            {
                e.Log();
            });
        }
    }
}
