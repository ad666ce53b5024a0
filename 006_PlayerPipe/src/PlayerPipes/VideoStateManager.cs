/*
 * Filters requested video states through a transition table keyed by the current state, then
 * publishes and forwards the result. SetState runs on the given scheduler, picks the table entry
 * for the current state, and gets back either the old or the requested state. It pushes that state
 * to a one-item replay subject, passes its converted form to the channel host, and stores it as
 * current. ObserveState drops consecutive emissions that share a State value.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Loggers;
using Player.Contracts;
using Player.Interfaces;
using UtilsCommon;
using UtilsDisposables;

namespace Player.Pipe.PlayerPipes
{
	internal class VideoStateManager : DisposableBase
	{
		/// <summary>
		/// Holds only the latest state, so late subscribers get it at once.
		/// </summary>
		private readonly ISubject<VideoState> _subjState = new ReplaySubject<VideoState>(1);
		private readonly IChannelStateHost _iHost;
		private readonly IScheduler _syncCtx;

		private VideoState _currentState = new NoSignalState(EVideoState.Enabled);
		public IObservable<VideoState> ObserveState { get; }
		private readonly CompositeTrack _disposables = new CompositeTrack();
		private readonly IDictionary<EVideoState, Func<VideoState, VideoState, VideoState>> _map;

		public VideoStateManager(IChannelStateHost iHost, IScheduler syncCtx)
		{
			_iHost = iHost;
			_syncCtx = syncCtx;
			// A request for the current state keeps the old object. From NoSignal, Active or
			// Recording, an Enabled request is also ignored. For example, Active followed by
			// NoSignal yields NoSignal.
			_map = new Dictionary<EVideoState, Func<VideoState, VideoState, VideoState>>
			{
				[EVideoState.Disabled] = (o, n) => n.State == EVideoState.Disabled ? o : n,
				[EVideoState.Enabled] = (o, n) => n.State == EVideoState.Enabled ? o : n,
				[EVideoState.NoSignal] = (o, n) =>
				{
					switch (n.State)
					{
						case EVideoState.Enabled:
						case EVideoState.NoSignal:
							return o;
						case EVideoState.Disabled:
						case EVideoState.Active:
						case EVideoState.Recording:
							return n;
						default:
							return o;
					}
				},
				[EVideoState.Active] = (o, n) =>
				{
					switch (n.State)
					{
						case EVideoState.Enabled:
						case EVideoState.Active:
							return o;
						case EVideoState.Disabled:
						case EVideoState.NoSignal:
						case EVideoState.Recording:
							return n;
						default:
							return o;
					}
				},
				[EVideoState.Recording] = (o, n) =>
				{
					switch (n.State)
					{
						case EVideoState.Enabled:
						case EVideoState.Recording:
							return o;
						case EVideoState.Disabled:
						case EVideoState.Active:
						case EVideoState.NoSignal:
							return n;
						default:
							return o;
					}
				}
			};
			// StartWith(null) offsets the second sequence by one, so Zip pairs each state with its
			// predecessor. The first state passes. The sequence Active, Active, NoSignal emits
			// Active, then NoSignal.
			ObserveState = _subjState.Zip(_subjState.StartWith(default(VideoState)), (curr, prev) => new {curr, prev})
				.Where(i => i.prev == null || !(i.curr.State == i.prev.State), e => LoggerEx.Log(e))
				.Select(i => i.curr);
		}

		public void SetState(VideoState state)
		{
			CommonEx.Invoke(_syncCtx,
				() =>
				{
					// The indexer throws if the current State has no entry in _map.
					var newState = _map[_currentState.State](_currentState, state);
					_subjState.OnNext(newState);
					_iHost.SetChannelState(newState.Convert());
					_currentState = newState;
				},
				e => LoggerEx.Log(e), _disposables);
		}

		protected override void Dispose(bool disposing)
		{
			if (!disposing) return;

			_disposables.Dispose();
		}
	}
}
