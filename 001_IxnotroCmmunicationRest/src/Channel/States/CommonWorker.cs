/*
 * Runs the payment-check channel state by merging three response streams from ChannelData:
 * snapshots, common requests, and a data queue gated by a permission value. ProcessResponse turns
 * each response into an optional next state. Nulls are filtered out, so the returned sequence
 * emits only when a response demands a transition. Outcomes that need no transition are reported
 * through SetResult instead.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Ixnotro.Cmmunication.Rest.Results;
using Ixnotro.Communication.Messages;
using Ixnotro.Communication.Models;
using Ixnotro.Communication.Services;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using Ixnotro.Communication;




namespace Ixnotro.Cmmunication.Rest.Channel.States
{
    using ChannelWorkerResult = Ixnotro.Cmmunication.Rest.Results.ChannelWorkerResult;

    internal class CommonWorker: ChannelWorker
    {
       
        public override IObservable<ChannelState> Run(IScheduler insideCtx, ChannelData data)
        {
            var snaps = data.RunSnapshots()
				.ObserveOnSafe(insideCtx)
                .Select(i =>
                        {
                            return ProcessResponse(i, data);
                        },
                    e => LoggerEx.Log(e));

            var com = data.RunCommon()
                .ObserveOnSafe(insideCtx)
                .Select(i =>
                {
                   return ProcessResponse(i, data);
                },
                    e => LoggerEx.Log(e));

            // Switch disposes the current data-queue subscription whenever a new permission value
            // arrives, and that subscription's Finally logs the disposal.
            var perm = data.ObservePermission
				.ObserveOnSafe(insideCtx)
                 .Select(i =>
                     {
                         // A value above the threshold starts the data queue. Any other value
                         // stops it and yields a single null, which the later filter discards.
                         if (i > 33554432)
                         {
                             // ProceedData is called before RunData subscribes to the queue.
                             data.ProceedData();
                             return data.RunData()
                                 .Select(it => ProcessResponse(it, data),
                                 e => LoggerEx.Log(e))
                                .Finally(() =>
                                 {
                                     LoggerEx.LogDebug1(Environment.NewLine + "DATA QUEUE RUN DISPOSED!!!");
                                 });
                         }

                         data.StopData();
                         return Observable.Return<ChannelState?>(null);
                     },
                    e => LoggerEx.Log(e))
                     .Switch()
                ;

            // Nulls come from responses that need no state change, and the filter drops them.
            var res = Observable.Merge(perm, com, snaps)
                .Where(i => i.HasValue)
                .Select(i => i.Value)
                ;
            return res;
        }

        /// <summary>
        /// Codes are tested in order, so a MessageInitProfile response with WRONG_PRESET_TIME takes
        /// the preset branch and reports the model rather than null. Both reset branches
        /// reinitialise the channel before returning a state.
        /// </summary>
        ChannelState? ProcessResponse(MessageResponseModel model, ChannelData data)
        {
            if (model.ResponseModel.Response.Code == ResponseCodes.CHANNEL_NOT_INITIALIZED)
            {
                data.ResetInitChannel();
                return ChannelState.StartState;
            }
            else if (model.ResponseModel.Response.Code == ResponseCodes.WRONG_PRESET_TIME)
            {
                SetResult(ChannelWorkerResult.Result.ReturnWithWrongPreset(model));
            }else if (model.Msg is MessageInitProfile && model.ResponseModel.Response.Code == ResponseCodes.SUCCESSFULLY)
                SetResult(ChannelWorkerResult.Result.ReturnWithWrongPreset(null));
            else if (model.ResponseModel.Response.Code == ResponseCodes.WRONG_CHANNEL_STATUS)
            {
                data.ResetInitChannel();
                return ChannelState.WaitSynchronization;
            }

            return null;
        }
    }
}
