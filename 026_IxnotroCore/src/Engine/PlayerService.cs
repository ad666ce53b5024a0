/*
 * Connects one channel to another process through paired memory pipes, each created with the
 * channel id and the name of a contract method. The constructor opens one send pipe for each
 * IPipeCallBack method and one receive pipe for each IHostContract method it uses, sizing each
 * pipe from that method's reflected signature. Incoming values are exposed as observables
 * delivered on the scheduler passed in. Outgoing IPipeCallBack calls write their argument to the
 * matching send pipe. Every pipe and internal subscription is held in one CompositeTrack and torn
 * down together on Dispose, and RequestInitialConfigure holds its send until the started signal
 * has arrived.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ixnotro.Common.Models;
using Ixnotro.Common.Utils.IPCPipes;
using Ixnotro.Core.Configs;
using Ixnotro.Core.Interfaces.Results;
using Loggers;
using Player.Contracts;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Core.Engine
{
	public class PlayerService: DisposableBase, IPipeCallBack
	{
		/// <summary>
		/// Scheduler that every incoming stream, and the deferred initial-configure send, is
		/// observed on.
		/// </summary>
		private readonly IScheduler _ctx;
		/// <summary>
		/// Owns all pipes and all subscriptions made inside this class, so a single Dispose call
		/// releases them together.
		/// </summary>
		private readonly CompositeTrack _disposables = new CompositeTrack();
	    
	    /// <summary>
	    /// The pipes take Id.Value only once, in the constructor, so assigning a new Id later does
	    /// not move them to other pipes. The error lambdas read Id.Value each time they run, so
	    /// LogChannel would then report the new value.
	    /// </summary>
	    public Id<CoreChannelConfigModel> Id { get; set; }

		#region Pipes (

		/// <summary>
		/// Send side: each field carries one IPipeCallBack call out, and its payload type matches
		/// that method's parameter.
		/// </summary>
		private readonly SendMemoryPipe<VideoPipeContext> _videoContextSender;
		private readonly SendMemoryPipe<IpcValueWrapper<bool>> _stopSender;
		private readonly SendMemoryPipe<IpcValueWrapper<int>> _permissionSender;
		private readonly SendMemoryPipe<IpcValueWrapper<bool>> _deleteSender; 
		private readonly SendMemoryPipe<IpcValueWrapper<string>> _setUserIdSender;
		private readonly SendMemoryPipe<IpcValueWrapper<bool>> _enableAnalyticsSender;
		private readonly SendMemoryPipe<IpcValueWrapper<bool>> _requestSnapshotSender;
		private readonly SendMemoryPipe<IpcValueWrapper<bool>> _requestTrackmapSender;
		private readonly SendMemoryPipe<IpcValueWrapper<bool>> _resetTrackmapSender;
		private readonly SendMemoryPipe<IpcValueWrapper<long>> _requestInitialConfigSender;
		private readonly SendMemoryPipe<ChannelSettingsModel> _requestChannelSettings;
		private readonly SendMemoryPipe<IpcValueWrapper<bool>> _requestAnalyticsModelSender;

		#endregion


		public PlayerService(Id<CoreChannelConfigModel> chanId, IScheduler ctx) : base(null)
        {
            _ctx = ctx;
		    // Id must be set before any pipe is created, because every pipe constructor below
		    // reads Id.Value.
		    Id = chanId;
            // The buffer size comes from GetBufferSize on the reflected contract method, and
            // nameof supplies both the pipe name and the lookup name, so renaming a contract
            // method updates both together.
            _videoContextSender = _disposables.AddNew(new SendMemoryPipe<VideoPipeContext>(Id.Value,
		        nameof(IPipeCallBack.SetVideoContext), MemoryPipeUtils.GetBufferSize(typeof(IPipeCallBack).GetMethod(nameof(IPipeCallBack.SetVideoContext)))));
		    _permissionSender = _disposables.AddNew(new SendMemoryPipe<IpcValueWrapper<int>>(Id.Value,
		        nameof(IPipeCallBack.SetPermission), MemoryPipeUtils.GetBufferSize(typeof(IPipeCallBack).GetMethod(nameof(IPipeCallBack.SetPermission)))));
		    _stopSender = _disposables.AddNew(new SendMemoryPipe<IpcValueWrapper<bool>>(Id.Value,
		        nameof(IPipeCallBack.Stop), MemoryPipeUtils.GetBufferSize(typeof(IPipeCallBack).GetMethod(nameof(IPipeCallBack.Stop)))));
		    _deleteSender = _disposables.AddNew(new SendMemoryPipe<IpcValueWrapper<bool>>(Id.Value,
		        nameof(IPipeCallBack.DeleteChannel), MemoryPipeUtils.GetBufferSize(typeof(IPipeCallBack).GetMethod(nameof(IPipeCallBack.DeleteChannel)))));
		    _setUserIdSender = _disposables.AddNew(new SendMemoryPipe<IpcValueWrapper<string>>(Id.Value,
		        nameof(IPipeCallBack.SetUserId), MemoryPipeUtils.GetBufferSize(typeof(IPipeCallBack).GetMethod(nameof(IPipeCallBack.SetUserId)))));
		    _enableAnalyticsSender = _disposables.AddNew(new SendMemoryPipe<IpcValueWrapper<bool>>(Id.Value,
		        nameof(IPipeCallBack.SetAnalyticsEnabled), MemoryPipeUtils.GetBufferSize(typeof(IPipeCallBack).GetMethod(nameof(IPipeCallBack.SetAnalyticsEnabled)))));
		    _requestSnapshotSender = _disposables.AddNew(new SendMemoryPipe<IpcValueWrapper<bool>>(Id.Value,
		        nameof(IPipeCallBack.RequestSnapshot), MemoryPipeUtils.GetBufferSize(typeof(IPipeCallBack).GetMethod(nameof(IPipeCallBack.RequestSnapshot)))));
		    _requestTrackmapSender = _disposables.AddNew(new SendMemoryPipe<IpcValueWrapper<bool>>(Id.Value,
		        nameof(IPipeCallBack.RequestTracMap), MemoryPipeUtils.GetBufferSize(typeof(IPipeCallBack).GetMethod(nameof(IPipeCallBack.RequestTracMap)))));
		    _resetTrackmapSender = _disposables.AddNew(new SendMemoryPipe<IpcValueWrapper<bool>>(Id.Value,
                nameof(IPipeCallBack.ResetTrackMap), MemoryPipeUtils.GetBufferSize(typeof(IPipeCallBack).GetMethod(nameof(IPipeCallBack.ResetTrackMap)))));
		    _requestInitialConfigSender = _disposables.AddNew(new SendMemoryPipe<IpcValueWrapper<long>>(Id.Value,
		        nameof(IPipeCallBack.RequestInitialConfigure), MemoryPipeUtils.GetBufferSize(typeof(IPipeCallBack).GetMethod(nameof(IPipeCallBack.RequestInitialConfigure)))));
		    _requestChannelSettings = _disposables.AddNew(new SendMemoryPipe<ChannelSettingsModel>(Id.Value,
		        nameof(IPipeCallBack.RequestChannelSettings), MemoryPipeUtils.GetBufferSize(typeof(IPipeCallBack).GetMethod(nameof(IPipeCallBack.RequestChannelSettings)))));
		    _requestAnalyticsModelSender = _disposables.AddNew(new SendMemoryPipe<IpcValueWrapper<bool>>(Id.Value,
		        nameof(IPipeCallBack.RequestAnalyticsModel), MemoryPipeUtils.GetBufferSize(typeof(IPipeCallBack).GetMethod(nameof(IPipeCallBack.RequestAnalyticsModel)))));

			// Receive side starts here: each pipe is bound to one IHostContract method name and
			// buffer size.
			var started = _disposables.AddNew(new ReceiveMemoryPipe<IpcValueWrapper<bool>>(Id.Value, nameof(IHostContract.SetStarted),
				MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.SetStarted)))));
			// Replays the last start signal, so subscribers that arrive after the other side has
			// reported start still get it at once; RequestInitialConfigure depends on this.
			var startedSubj = new ReplaySubject<Unit>(1);
			
            // Errors are logged and not passed to the subject, so startedSubj is never completed
            // or faulted by this subscription; the subscription itself is tracked in _disposables.
            started.ObserveValue.ObserveOnSafe(_ctx).Subscribe(_ => startedSubj.OnNext(Unit.Default),
            e => e.Log(), _disposables);

            // The subject is exposed directly; its values are already raised on _ctx because
            // OnNext runs after ObserveOnSafe.
            ObserveStarted = startedSubj;

            {
                //EventModel
                var pipe = _disposables.AddNew(new ReceiveMemoryPipe<EventModelsCollection>(Id.Value, nameof(IHostContract.SetEvents), MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.SetEvents)))));
                // Passes values through without the null filter that the wrapper-based pipes below
                // apply.
                ObserveEvents = pipe.ObserveValue.ObserveOnSafe(_ctx);
            }
            {
                //HeatMapModel
                var pipe = _disposables.AddNew(new ReceiveMemoryPipe<HeatMapModel>(Id.Value, nameof(IHostContract.SetHeatmap), MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.SetHeatmap)))));
	            ObserveHeatmap = pipe.ObserveValue.ObserveOnSafe(_ctx);
            }

            {
                //SetNoSignal
                var pipe = _disposables.AddNew(new ReceiveMemoryPipe<IpcValueWrapper<bool>>(Id.Value,
					nameof(IHostContract.ShowNoSignal), MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.ShowNoSignal)))));
                // Null wrappers are dropped before .Value is read, and the second lambda of this
                // Select overload sends errors to LogChannel tagged with the channel id.
                ObserveNoSignal =
					pipe.ObserveValue.Where(i => i != null).Select(it => it.Value, e => e.LogChannel(Id.Value))
						.ObserveOnSafe(_ctx);
            }
            {
                //Recording State
                var pipe = _disposables.AddNew(new ReceiveMemoryPipe<IpcValueWrapper<ERecStatuses>>(Id.Value, nameof(IHostContract.RecordingState), MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.RecordingState)))));
                // Unwraps ERecStatuses the same way as the no-signal stream, so subscribers see
                // only the enum value.
                ObserveRecordingState = pipe.ObserveValue.Where(i => i != null).Select(it => it.Value, e => e.LogChannel(Id.Value))
                    .ObserveOnSafe(_ctx);
            }
            {
                //AnalyticsModel
				var pipe = _disposables.AddNew(new ReceiveMemoryPipe<AnalyticsModel>(Id.Value, nameof(IHostContract.SetAnalyticsModel), MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.SetAnalyticsModel)))));
				ObserveAnalyticsModel = pipe.ObserveValue.ObserveOnSafe(_ctx);
            }
            {
                //AuthorizationRequest
				var pipe = _disposables.AddNew(new ReceiveMemoryPipe<IpcValueWrapper<bool>>(Id.Value, 
					nameof(IHostContract.AuthorizationRequest), MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.AuthorizationRequest)))));
				
                // Only a wrapper whose Value is true passes; null wrappers and false both produce
                // nothing, and the payload is reduced to Unit.
                ObservePasswordRequest = pipe.ObserveValue.Where(it => it?.Value == true).Select(_ => Unit.Default)
					.ObserveOnSafe(_ctx);
            }
            {
                //Histogram
                var pipe = _disposables.AddNew(new ReceiveMemoryPipe<IpcValueWrapper<HistogramModel[]>>(Id.Value, nameof(IHostContract.SetHistogram),
                    MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.SetHistogram)))));
                // Emits the whole HistogramModel array taken from the wrapper; null wrappers are
                // skipped.
                ObserveHistogram = pipe.ObserveValue.Where(i => i != null).Select(it => it.Value, e => e.LogChannel(Id.Value)).ObserveOnSafe(_ctx);
            }

            #region ChannelRequestPipes (SetSource)

            // NewRecording, RecordingDone and DropRequest below share one pattern: skip null
            // wrappers, unwrap the string, log errors with the channel id, then observe on _ctx.
            var newRecordingPipe = _disposables.AddNew(new ReceiveMemoryPipe<IpcValueWrapper<string>>(Id.Value, nameof(IHostContract.NewRecording), MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.NewRecording)))));
            ObserveNewRecording = newRecordingPipe.ObserveValue
                .Where(i => i != null)
                .Select(it => it.Value, e => e.LogChannel(Id.Value))
                .ObserveOnSafe(_ctx);

            var recordingDonePipe = _disposables.AddNew(new ReceiveMemoryPipe<IpcValueWrapper<string>>(Id.Value, nameof(IHostContract.RecordingDone), MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.RecordingDone)))));
            ObserveRecordingDone = recordingDonePipe.ObserveValue
                .Where(i => i != null)
                .Select(it => it.Value, e => e.LogChannel(Id.Value))
                .ObserveOnSafe(_ctx);

            var drop = _disposables.AddNew(new ReceiveMemoryPipe<IpcValueWrapper<string>>(Id.Value, nameof(IHostContract.DropRequest),  MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.DropRequest)))));
            ObserveDrop = drop.ObserveValue
                .Where(i => i != null)
                .Select(it => it.Value, e => e.LogChannel(Id.Value))
                .ObserveOnSafe(_ctx);
	        
	        {
                //WindowChannelResults
				var pipe = _disposables.AddNew(new ReceiveMemoryPipe<IpcValueWrapper<string>>(Id.Value,
							nameof(IHostContract.SetSourceError), MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.SetSourceError)))));
				// Double-click and remove requests carry a bool wrapper, but only whether it is
				// null matters.
				var doubleClick = _disposables.AddNew(new ReceiveMemoryPipe<IpcValueWrapper<bool>>(Id.Value,
					nameof(IHostContract.DoubleClickRequest), MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.DoubleClickRequest)))));
				var requestRemove = _disposables.AddNew(new ReceiveMemoryPipe<IpcValueWrapper<bool>>(Id.Value,
					nameof(IHostContract.RemoveRequest), MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.RemoveRequest)))));
				// Video-archive requests carry a Guid that is forwarded into the result.
				var videoArchive = _disposables.AddNew(new ReceiveMemoryPipe<IpcValueWrapper<Guid>>(Id.Value,
					nameof(IHostContract.VideoArchiveRequest), MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.VideoArchiveRequest)))));

				// Merges four request pipes into one stream of PlayerServiceResult.Result. For
				// example, a DoubleClickRequest wrapper holding false still yields
				// ReturnWithDoubleClick(Unit.Default), because the value is ignored.
				// SetSourceError's string and VideoArchiveRequest's Guid are carried into their
				// results.
				ObserveChannelRequest = Observable.Merge(
					pipe.ObserveValue.Where(i => i != null).Select(it => PlayerServiceResult.Result.ReturnWithSetSourceError(it.Value), e => e.LogChannel(Id.Value)),
					doubleClick.ObserveValue.Where(i => i != null).Select(_ => PlayerServiceResult.Result.ReturnWithDoubleClick(Unit.Default), e => e.LogChannel(Id.Value)),
					requestRemove.ObserveValue.Where(i => i != null).Select(_ => PlayerServiceResult.Result.ReturnWithRequestRemove(Unit.Default), e => e.LogChannel(Id.Value)),
					videoArchive.ObserveValue.Where(i => i != null).Select(it => PlayerServiceResult.Result.ReturnWithRequestVideoArchive(it.Value), e => e.LogChannel(Id.Value))
				)
				.ObserveOnSafe(_ctx);
			}
        	#endregion

            #region SnapShot, TrackMap pipes

            // Snapshot payloads arrive as SnapshotInfo and are exposed as raw bytes.
            var snapShotPipe = _disposables.AddNew(new ReceiveMemoryPipe<SnapshotInfo>(Id.Value, nameof(IHostContract.SetSnapshot),
				MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.SetSnapshot)))));
            ObserveSetSnapshot =
				snapShotPipe.ObserveValue.Where(i => i != null)
					.Select(it =>
					{
						// Bytes is read into a local before Release is called, and only that local
						// is returned, so subscribers never touch the SnapshotInfo after it has
						// been released.
						var res = it.Bytes;
						it.Release();
						return res;
					}, e => e.LogChannel(Id.Value)).ObserveOnSafe(_ctx);

            var setTrackMapPipe = _disposables.AddNew(new ReceiveMemoryPipe<SnapshotInfo>(Id.Value, nameof(IHostContract.SetTrackMap), MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.SetTrackMap)))));
            // Same read-then-Release sequence as the snapshot stream, for track-map images.
            ObserveSetTrackMap =
				setTrackMapPipe.ObserveValue.Where(i => i != null)
					.Select(it=>
					{
						var res = it.Bytes;
						it.Release();
						return res;
					}, e => e.LogChannel(Id.Value)).ObserveOnSafe(_ctx);
        	#endregion
		}

        #region Rx Observables

        /// <summary>
        /// Event updates
        /// </summary>
        public IObservable<EventModelsCollection> ObserveEvents { get; }
		/// <summary>
		/// Heatmap updates
		/// </summary>
		public IObservable<HeatMapModel> ObserveHeatmap { get; }

        /// <summary>
        /// Emits once for each start signal from the other side; a late subscriber receives the
        /// most recent one immediately.
        /// </summary>
        public IObservable<Unit> ObserveStarted { get; }

        /// <summary>
        /// Channel requests from the host app (source error, double click, remove, video archive)
        /// </summary>
        public IObservable<PlayerServiceResult.Result> ObserveChannelRequest { get; }

        /// <summary>
        /// Emits Unit each time an AuthorizationRequest arrives with Value true.
        /// </summary>
        public IObservable<Unit> ObservePasswordRequest { get; }

        /// <summary>
        /// Histogram updates
        /// </summary>
        public IObservable<HistogramModel[]> ObserveHistogram { get; }

        /// <summary>
        /// Snapshot image bytes, taken out of each SnapshotInfo before it is released.
        /// </summary>
        public IObservable<byte[]> ObserveSetSnapshot { get; }

        /// <summary>
        /// Track-map image bytes, taken out in the same way as snapshots.
        /// </summary>
        public IObservable<byte[]> ObserveSetTrackMap { get; }

        /// <summary>
        /// Analytics models are emitted as received, with no null filter applied.
        /// </summary>
        public IObservable<AnalyticsModel> ObserveAnalyticsModel { get; }

        /// <summary>
        /// NoSignal OnNext(true) in-> triggered
        /// </summary>
        public IObservable<bool> ObserveNoSignal { get; }

        /// <summary>
        /// Recording state
        /// </summary>
        public IObservable<ERecStatuses> ObserveRecordingState { get; }

        /// <summary>
        /// NewRecording
        /// </summary>
        public IObservable<string> ObserveNewRecording { get; }

        /// <summary>
        /// RecordingDone
        /// </summary>
        public IObservable<string> ObserveRecordingDone { get; }

        /// <summary>
        /// Drop Request
        /// </summary>
        public IObservable<string> ObserveDrop { get; }

        #endregion

        /// <summary>
        /// Does work only on the disposing path. Disposing _disposables closes every pipe and
        /// cancels any pending RequestInitialConfigure subscription, so a configure request still
        /// waiting for start is never sent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing) return;
			
            _disposables.Dispose();
        }

		#region IPipeCallback realization (Channel management callbacks)

        /// <summary>
        /// This and the other forwarding methods below write their argument unchanged to the
        /// matching send pipe, synchronously on the caller's thread.
        /// </summary>
        public void SetVideoContext(VideoPipeContext context)
        {
            _videoContextSender.Send(context);
        }

        /// <summary>
        /// Forwards the int wrapper as given; the parameter name dummy is kept as it stands.
        /// </summary>
        public void SetPermission(IpcValueWrapper<int> dummy)
        {
            _permissionSender.Send(dummy);
        }

        public void Stop(IpcValueWrapper<bool> dummy)
        {
            _stopSender.Send(dummy);
        }

        /// <summary>
        /// Uses its own pipe bound to DeleteChannel, separate from the Stop pipe even though both
        /// carry a bool wrapper.
        /// </summary>
        public void DeleteChannel(IpcValueWrapper<bool> dummy)
        {
            _deleteSender.Send(dummy);
        }

        /// <summary>
        /// The string wrapper is passed to the pipe as is; nothing is checked here.
        /// </summary>
        public void SetUserId(IpcValueWrapper<string> id)
        {
            _setUserIdSender.Send(id);
        }

        public void SetAnalyticsEnabled(IpcValueWrapper<bool> enabled)
        {
            _enableAnalyticsSender.Send(enabled);
        }
        
        public void RequestSnapshot(IpcValueWrapper<bool> dummy)
		{
			_requestSnapshotSender.Send(dummy);
		}

        /// <summary>
        /// Method and pipe names come from IPipeCallBack.RequestTracMap through nameof, so they
        /// must keep that spelling to match.
        /// </summary>
        public void RequestTracMap(IpcValueWrapper<bool> dummy)
        {
			_requestTrackmapSender.Send(dummy);
        }

        public void ResetTrackMap(IpcValueWrapper<bool> dummy)
        {
			_resetTrackmapSender.Send(dummy);
        }

        /// <summary>
        /// Waits for the first started signal, which is already replayed if start has happened, and
        /// then sends hwnd on _ctx. Each call adds its own one-shot subscription. For example, two
        /// calls made before start send both hwnd values once start arrives, and a call made after
        /// start sends at once.
        /// </summary>
        public void RequestInitialConfigure(IpcValueWrapper<long> hwnd)
        {
			ObserveStarted.ObserveOnSafe(_ctx).Take(1)
				.Subscribe(_ =>
					{
						_requestInitialConfigSender.Send(hwnd);
					},
					e => e.Log(), _disposables);
        }

        /// <summary>
        /// Sends the settings model itself, not a wrapper, so its pipe buffer is sized from that
        /// parameter type.
        /// </summary>
        public void RequestChannelSettings(ChannelSettingsModel model)
        {
            _requestChannelSettings.Send(model);
        }

        /// <summary>
        /// Asks for an analytics model; any reply comes back through ObserveAnalyticsModel.
        /// </summary>
        public void RequestAnalyticsModel(IpcValueWrapper<bool> value)
        {
            _requestAnalyticsModelSender.Send(value);
        }

		#endregion
    }
}
