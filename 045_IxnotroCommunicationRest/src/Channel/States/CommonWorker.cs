/*
 * Drives the channel while it runs. It keeps cache management alive, listens to both the
 * non-cached response stream and the online response stream, and turns each response into an
 * optional next ChannelState. The online stream is subscribed only while the permission value is
 * above the threshold. A lower value stops data flow and emits nothing. Both streams feed
 * ProcessResponse, which may also publish a worker result through SetResult, and only responses
 * that map to a state leave this worker.
 */
using System;
using System.Reactive.Linq;
using Ixnotro.Communication.Core.Messages;
using Ixnotro.Communication.Core.Models;
using UtilsDisposables;
using Loggers;
using Ixnotro.Communication.Rest.Results;
using UtilsCommon;
using IScheduler = System.Reactive.Concurrency.IScheduler;

namespace Ixnotro.Communication.Rest.Channel.States
{
    internal class CommonWorker : ChannelWorker
    {      
    
        public override IObservable<ChannelState> Run(IScheduler insideCtx, ChannelData data)
        {
            LoggerEx.LogDebug1($"====> {nameof(CommonWorker)}");
            // Kept until the returned sequence terminates or is unsubscribed; the finally block
            // disposes it.
            var cacheDisp = data.RunCacheManagement();

            var observableNonCached = data.RunNonCached().ObserveOnSafe(insideCtx).Select(
                i =>
                {
                    return ProcessResponse(i, data);
                },
                (e) =>
                {
                    e.Log();
                });

            //выполняется при установленных разрешениях
            return data.ObservePermission.ObserveOnSafe(insideCtx).Select(
                    i =>
                    {
                        // Only values strictly greater than this threshold enable online data;
                        // equal or lower values take the else branch.
                        if (i > 33554432)
                        {
                            data.ProceedData();                          
                            return data.RunOnline().Select(
                                    (it) =>
                                    {
                                        return ProcessResponse(it, data);
                                    },
                                    (e) =>
                                    {
                                        e.Log();
                                    });
                        }
                        else
                        {
                            data.StopData();
                            // This null placeholder replaces the active online stream through the
                            // Switch below and is then filtered out, so no state is emitted.
                            return Observable.Return<ChannelState?>(null);
                        }                        
                    },
                    (e) =>
                    {
                        e.Log();
                    }).Switch()
                .Merge(observableNonCached)
                .Where(i => i.HasValue)
                .Select(i =>  i.Value).FinallySafe(() =>
                    {
                        LoggerEx.LogDebug1($"<==== {nameof(CommonWorker)}");
                        cacheDisp?.Dispose();
                    }, 
                    (e) =>
                    {
                        e.Log();
                    });

        }

        /// <summary>
        /// Maps a response code to the next state, or to null to stay in this worker. Example:
        /// NEED_SET_PRESETS publishes a wrong-preset result with the model and, matching no later
        /// check, returns null. RESTART and NOT_STARTED both reset the init channel first.
        /// </summary>
        private ChannelState? ProcessResponse(MessageResponseModel model ,ChannelData data)
        {
            if (model.ResponseModel.Response.Code == ResponseCodes.RESTART)
            {
                data.ResetInitChannel();
                return ChannelState.StartState;
            }

            if (model.ResponseModel.Response.Code == ResponseCodes.NEED_SET_PRESETS)
            {
                SetResult(ChannelWorkerResult.Result.ReturnWithWrongPreset(model));
            }
            if (model.Msg is MessageInitProfile && model.ResponseModel.Response.Code == ResponseCodes.OK)
                SetResult(ChannelWorkerResult.Result.ReturnWithWrongPreset(null));
            if (model.ResponseModel.Response.Code == ResponseCodes.NOT_STARTED)
            {
                data.ResetInitChannel();
                return ChannelState.WaitSynchronization;
            }
            switch (model.ResponseModel.Response.Code)
            {                
                default:
                    return null;
            }
        }        
    }
}
