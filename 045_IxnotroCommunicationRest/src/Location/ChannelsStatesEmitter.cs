/*
 * Keeps the latest cloud state of each channel and republishes a snapshot of all of them every
 * five seconds. Each write and removal is scheduled on one event-loop thread, so callers on any
 * thread never touch the dictionary at the same time. The periodic read is moved onto that
 * scheduler before the values are copied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces.Records;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Communication.Rest.Location
{
    class ChannelsStatesEmitter : IChannelStates, IDisposable
    {
        private IScheduler _ctx = new EventLoopScheduler();
        private IDictionary<Id<ICoreChannelConfigModel>, CloudChannelState> _statesMap =
            new Dictionary<Id<ICoreChannelConfigModel>, CloudChannelState>();

        public IObservable<CloudChannelState[]> ObserveChannelStates { get; }

        public ChannelsStatesEmitter()
        {
            // Emits a snapshot array every 5 seconds and skips ticks while no state is held.
            ObserveChannelStates = Observable.Interval(TimeSpan.FromSeconds(5))
                .ObserveOnSafe(_ctx)
                .Select(_ => _statesMap.Values.ToArray())
                .Where(i => i.Length != 0)
                .Finally(() => { });
        }

        public void Reset(Id<ICoreChannelConfigModel>[] ids)
        {
            _ctx.Schedule(() =>
            {
                // Removes the entries that UpdateJoin reports under ToRemove after joining the map
                // keys against ids; removal errors are logged one by one.
                var toRemove = _statesMap.UpdateJoin(ids, i => i.Key, i => i).ToRemove;

                toRemove.ForEach(i => _statesMap.Remove(i.Key), e => LoggerEx.Log(e));
            });
        }

        public void SetState(Id<ICoreChannelConfigModel> channelId, string cloudId, ChannelStates states)
        {
            // States that the converter turns into null are logged and not stored, so the map
            // keeps the last state it had for that channel.
            var sorted = ChannelStateConverter.GetState(states);
            if (sorted != null)
            {
                _ctx.Schedule(() =>
                {
                    // Keyed by the channel the record carries, so Reset drops it with its channel.
                    _statesMap[channelId] = new CloudChannelState(channelId, cloudId, sorted);
                });
            }
            else
            {
                LoggerEx.LogDebug1("state: null");
            }
        }

        private readonly CompositeTrack _disposables = new CompositeTrack();

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
