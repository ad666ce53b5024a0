/*
 * Keeps cache management running while the channel is stopped and never emits a state. The subject
 * is not referenced anywhere else, so it neither emits nor completes, and cache management is
 * disposed only when the subscriber unsubscribes.
 */
using System;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using IScheduler = System.Reactive.Concurrency.IScheduler;

namespace Ixnotro.Communication.Rest.Channel.States
{
    internal class StopWorker : ChannelWorker
    {
       
        public override IObservable<ChannelState> Run(IScheduler dataCtx, ChannelData data)
        {
            LoggerEx.LogDebug1($"====> {nameof(StopWorker)}");           
            var c = new CompositeTrack();
            
            c.Add(data.RunCacheManagement());
            
            return new System.Reactive.Subjects.Subject<ChannelState>().FinallySafe(() =>
                {
                    c.Dispose();
                    
                }, 
                (e) =>
            {
                e.Log();
            });
          
        }
    }
}
