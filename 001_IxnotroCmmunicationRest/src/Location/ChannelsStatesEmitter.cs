/*
 * Keeps the latest state per channel and publishes a snapshot of all of them every 60 seconds.
 * Every map read and write runs on one event-loop scheduler, which this object owns and disposes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces.Records;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Cmmunication.Rest.Location
{
	internal class ChannelsStatesEmitter : IChannelStates
	{
		private readonly CompositeTrack _disposables = new CompositeTrack();
		private IScheduler _ctx;
		private IDictionary<Id<ICoreChannelConfigModel>,CloudChannelState> _statesMap;

		public IObservable<CloudChannelState[]> ObserveChannelStates { get; }

		public ChannelsStatesEmitter()
		{
			_ctx = _disposables.AddNew<EventLoopSchedulerExt>(new EventLoopSchedulerExt());
			_statesMap = new Dictionary<Id<ICoreChannelConfigModel>, CloudChannelState>();
			// Empty snapshots are filtered out, so nothing is published until SetState has run
			// after construction or Reset.
			ObserveChannelStates = System.Reactive.Linq.Observable
				.Interval(TimeSpan.FromSeconds(60))
				.ObserveOnSafe(_ctx)
				.Select(b => _statesMap.Values.ToArray())
				.Where(i => i.Length != 0)
				.Finally(() => { });
		}

		public void Reset() => _ctx.Schedule(() => _statesMap.Clear());

		public void SetState(string id, ChannelState state) => _ctx.Schedule(() =>
		{
			// Keyed by the state's own Id, so a later state for the same channel replaces the
			// earlier one.
			_statesMap[state.Id] = new CloudChannelState(id, state);
		});
		public void Dispose() => _disposables.Dispose();
	}
}
