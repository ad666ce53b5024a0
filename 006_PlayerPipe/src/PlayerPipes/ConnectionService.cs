/*
 * Bridges this player process and a host over memory pipes for one channel. The constructor opens
 * one outbound SendMemoryPipe per IHostContract method and one inbound ReceiveMemoryPipe per
 * IPipeCallBack method. Each pipe is named by the channel id plus the contract method's name, and
 * its buffer is sized from that method through MemoryPipeUtils. Outbound methods are thin Send
 * wrappers, most boxing a scalar in IpcValueWrapper. Inbound messages are exposed as observables
 * that unwrap or drop the payload and pass through ObserveOnSafe with the supplied scheduler.
 * Every pipe is registered in one CompositeTrack, so a single Dispose releases them all.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Ixnotro.Common.Models;
using Ixnotro.Common.Utils.IPCPipes;
using Ixnotro.Core.Configs;
using UtilsCommon;
using UtilsDisposables;
using Player.Contracts;

namespace Player.Pipe.PlayerPipes
{
    /// <summary>
    /// All pipes are created in the constructor and none afterwards, so the set of pipes is fixed
    /// for the lifetime of an instance.
    /// </summary>
    internal class ConnectionService : IDisposable
    {
        /// <summary>
        /// Collects every pipe the constructor creates. AddNew hands back the pipe it adds, which
        /// lets each field assignment wrap construction in AddNew. Dispose releases every pipe by
        /// disposing this one object.
        /// </summary>
        private readonly CompositeTrack _disposables = new CompositeTrack();
        private readonly IScheduler _syncCtx;
        /// <summary>
        /// Outbound pipes, one per IHostContract method. Scalar payloads travel inside
        /// IpcValueWrapper, while model types such as EventModelsCollection, HeatMapModel,
        /// AnalyticsModel and SnapshotInfo are sent as they are.
        /// </summary>
        private readonly SendMemoryPipe<EventModelsCollection> _eventsSender;
        private readonly SendMemoryPipe<HeatMapModel> _heatmapSender;
        private readonly SendMemoryPipe<IpcValueWrapper<bool>> _noSignalSender;
        private readonly SendMemoryPipe<AnalyticsModel> _analyticsModelSender;
        private readonly SendMemoryPipe<IpcValueWrapper<string>> _sourceErrorSender;
        private readonly SendMemoryPipe<IpcValueWrapper<bool>> _doubleClickSender;
        private readonly SendMemoryPipe<IpcValueWrapper<string>> _dropSender;
        private readonly SendMemoryPipe<IpcValueWrapper<bool>> _removeSender;
        private readonly SendMemoryPipe<IpcValueWrapper<bool>> _authorizationSender;
        private readonly SendMemoryPipe<IpcValueWrapper<Guid>> _videoArchiveSender;
        private readonly SendMemoryPipe<IpcValueWrapper<HistogramModel[]>> _histogramSender;
        private readonly SendMemoryPipe<IpcValueWrapper<bool>> _startSender;
        private readonly SendMemoryPipe<IpcValueWrapper<ERecStatuses>> _recStateSender;
        private readonly SendMemoryPipe<IpcValueWrapper<string>> _recNewRecordSender;
        private readonly SendMemoryPipe<IpcValueWrapper<string>> _recRecordDoneSender;
        /// <summary>
        /// _snapshotSender and _trackmapSender share the SnapshotInfo type but are separate pipes.
        /// They are told apart only by the contract method name, SetSnapshot versus SetTrackMap.
        /// </summary>
        private readonly SendMemoryPipe<SnapshotInfo> _snapshotSender;
        private readonly SendMemoryPipe<SnapshotInfo> _trackmapSender;


        /// <summary>
        /// Each inbound stream is assigned once in the constructor from a receive pipe held in
        /// _disposables, so all subscribers to a property share that single pipe's ObserveValue.
        /// </summary>
        public IObservable<VideoPipeContext> ObserveVideoContext { get; }

        public IObservable<int> ObservePermissions { get; }

        /// <summary>
        /// Emits Unit for each Stop message. The bool in the wrapper is discarded, so a message
        /// holding false triggers a stop just as true does.
        /// </summary>
        public IObservable<Unit> ObserveStop { get; }

        public IObservable<Unit> ObserveDelete { get; }

        /// <summary>
        /// Unlike the Unit streams, this keeps the wrapped bool, so the host can both enable and
        /// disable analytics.
        /// </summary>
        public IObservable<bool> ObserveEnableAnalytics { get; }

        public IObservable<Unit> ObserveRequestSnapshot { get; }

        public IObservable<Unit> ObserveRequestTrackmap { get; }

        public IObservable<Unit> ObserveResetTrackmap { get; }

        public IObservable<Unit> ObserveResetRequestAnalyticsModel { get; }

        /// <summary>
        /// Carries the long unwrapped from each RequestInitialConfigure message.
        /// </summary>
        public IObservable<long> ObserveRequestInitialConfig { get; }
        public IObservable<string> ObserveSetUserId { get; }
        public IObservable<ChannelSettingsModel> ObserveRequestChannelSettings { get; }

        /// <summary>
        /// chanId scopes every pipe name to one channel. ctx is the scheduler passed to
        /// ObserveOnSafe for every inbound stream.
        /// </summary>
        public ConnectionService(string chanId, IScheduler ctx)
        {
            _syncCtx = ctx;
            // Pipe names come from nameof on the contract members, so renaming an IHostContract or
            // IPipeCallBack method changes the pipe name string built here. The buffer size is
            // derived from the same method's MethodInfo, obtained by reflection with GetMethod.
            _recNewRecordSender = _disposables.AddNew(
                new SendMemoryPipe<IpcValueWrapper<string>>(chanId, nameof(IHostContract.NewRecording),
                    MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.NewRecording))),
                    true));
            _recRecordDoneSender = _disposables.AddNew(
                new SendMemoryPipe<IpcValueWrapper<string>>(chanId, nameof(IHostContract.RecordingDone),
                    MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.RecordingDone))),
                    true));
            this._recStateSender = _disposables.AddNew(
                new SendMemoryPipe<IpcValueWrapper<ERecStatuses>>(chanId, nameof(IHostContract.RecordingState),
                    MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.RecordingState))),
                    true));
            this._startSender = _disposables.AddNew(
                new SendMemoryPipe<IpcValueWrapper<bool>>(chanId, nameof(IHostContract.SetStarted),
                    MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.SetStarted))),
                    true));
            this._eventsSender = _disposables.AddNew(
                new SendMemoryPipe<EventModelsCollection>(chanId, nameof(IHostContract.SetEvents),
                    MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.SetEvents))),
                    true));
            this._heatmapSender = _disposables.AddNew(
                new SendMemoryPipe<HeatMapModel>(chanId, nameof(IHostContract.SetHeatmap),
                    MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.SetHeatmap))),
                    true));
            this._noSignalSender = _disposables.AddNew(
                new SendMemoryPipe<IpcValueWrapper<bool>>(chanId, nameof(IHostContract.ShowNoSignal),
                    MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.ShowNoSignal))),
                    true));
            this._analyticsModelSender = _disposables.AddNew(
                new SendMemoryPipe<AnalyticsModel>(chanId, nameof(IHostContract.SetAnalyticsModel),
                    MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.SetAnalyticsModel))),
                    true));
            this._sourceErrorSender = _disposables.AddNew(
                new SendMemoryPipe<IpcValueWrapper<string>>(chanId, nameof(IHostContract.SetSourceError),
                    MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.SetSourceError))),
                    true));
            this._doubleClickSender =
                _disposables.AddNew(new SendMemoryPipe<IpcValueWrapper<bool>>(chanId, nameof(IHostContract.DoubleClickRequest),
                    MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.DoubleClickRequest))), true));
            this._dropSender =
                _disposables.AddNew(
                    new SendMemoryPipe<IpcValueWrapper<string>>(chanId, nameof(IHostContract.DropRequest),
                        MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.DropRequest))), true));
            this._authorizationSender =
                _disposables.AddNew(
                    new SendMemoryPipe<IpcValueWrapper<bool>>(chanId, nameof(IHostContract.AuthorizationRequest),
                        MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.AuthorizationRequest))),
                        true));
            this._removeSender =
                _disposables.AddNew(new SendMemoryPipe<IpcValueWrapper<bool>>(chanId, nameof(IHostContract.RemoveRequest),
                    MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.RemoveRequest))), true));
            this._videoArchiveSender =
                _disposables.AddNew(
                    new SendMemoryPipe<IpcValueWrapper<Guid>>(chanId, nameof(IHostContract.VideoArchiveRequest),
                        MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.VideoArchiveRequest))),
                        true));
            this._histogramSender =
                _disposables.AddNew(
                    new SendMemoryPipe<IpcValueWrapper<HistogramModel[]>>(chanId, nameof(IHostContract.SetHistogram),
                        MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.SetHistogram))), true));
            this._snapshotSender =
                _disposables.AddNew(new SendMemoryPipe<SnapshotInfo>(chanId, nameof(IHostContract.SetSnapshot),
                    MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.SetSnapshot))), true));
            this._trackmapSender =
                _disposables.AddNew(new SendMemoryPipe<SnapshotInfo>(chanId, nameof(IHostContract.SetTrackMap),
                    MemoryPipeUtils.GetBufferSize(typeof(IHostContract).GetMethod(nameof(IHostContract.SetTrackMap))), true));
            // Receive pipes start here. ObserveValue is the raw message stream, a Select unwraps
            // IpcValueWrapper where needed, and ObserveOnSafe applies ctx. VideoPipeContext and
            // ChannelSettingsModel arrive unwrapped, so they get no Select.
            var ctxPipe = _disposables.AddNew(new ReceiveMemoryPipe<VideoPipeContext>(chanId,
                nameof(IPipeCallBack.SetVideoContext),
                MemoryPipeUtils.GetBufferSize(typeof(IPipeCallBack).GetMethod(nameof(IPipeCallBack.SetVideoContext))),
                true));
            ObserveVideoContext = ctxPipe.ObserveValue.ObserveOnSafe(ctx);
            var permPipe = _disposables.AddNew(new ReceiveMemoryPipe<IpcValueWrapper<int>>(chanId,
                nameof(IPipeCallBack.SetPermission),
                MemoryPipeUtils.GetBufferSize(typeof(IPipeCallBack).GetMethod(nameof(IPipeCallBack.SetPermission))), true));
            // Select(i => i.Value) strips the wrapper, so subscribers receive the plain int; for
            // example, a wrapper holding 5 yields 5.
            ObservePermissions = permPipe.ObserveValue.Select(i => i.Value).ObserveOnSafe(ctx);
            var stopPipe = _disposables.AddNew(new ReceiveMemoryPipe<IpcValueWrapper<bool>>(chanId,
                nameof(IPipeCallBack.Stop),
                MemoryPipeUtils.GetBufferSize(typeof(IPipeCallBack).GetMethod(nameof(IPipeCallBack.Stop))), true));
            // Select(_ => Unit.Default) turns the wrapper into a bare signal: a wrapper holding
            // false and one holding true each yield exactly one Unit.
            ObserveStop = stopPipe.ObserveValue.Select(_ => Unit.Default).ObserveOnSafe(ctx);
            var deletePipe = _disposables.AddNew(new ReceiveMemoryPipe<IpcValueWrapper<bool>>(chanId,
                nameof(IPipeCallBack.DeleteChannel),
                MemoryPipeUtils.GetBufferSize(typeof(IPipeCallBack).GetMethod(nameof(IPipeCallBack.DeleteChannel))), true));
            ObserveDelete = deletePipe.ObserveValue.Select(_ => Unit.Default).ObserveOnSafe(ctx);
            var enablePipe = _disposables.AddNew(new ReceiveMemoryPipe<IpcValueWrapper<bool>>(chanId,
                nameof(IPipeCallBack.SetAnalyticsEnabled),
                MemoryPipeUtils.GetBufferSize(typeof(IPipeCallBack).GetMethod(nameof(IPipeCallBack.SetAnalyticsEnabled))), true));
            ObserveEnableAnalytics = enablePipe.ObserveValue.Select(it => it.Value).ObserveOnSafe(ctx);
            var snapPipe = _disposables.AddNew(new ReceiveMemoryPipe<IpcValueWrapper<bool>>(chanId,
                nameof(IPipeCallBack.RequestSnapshot),
                MemoryPipeUtils.GetBufferSize(typeof(IPipeCallBack).GetMethod(nameof(IPipeCallBack.RequestSnapshot))), true));
            ObserveRequestSnapshot = snapPipe.ObserveValue.Select(_ => Unit.Default).ObserveOnSafe(ctx);
            var trackmapPipe = _disposables.AddNew(new ReceiveMemoryPipe<IpcValueWrapper<bool>>(chanId,
                nameof(IPipeCallBack.RequestTracMap),
                MemoryPipeUtils.GetBufferSize(typeof(IPipeCallBack).GetMethod(nameof(IPipeCallBack.RequestTracMap))), true));
            ObserveRequestTrackmap = trackmapPipe.ObserveValue.Select(_ => Unit.Default).ObserveOnSafe(ctx);
            var trackmapResetPipe = _disposables.AddNew(new ReceiveMemoryPipe<IpcValueWrapper<bool>>(chanId,
                nameof(IPipeCallBack.ResetTrackMap),
                MemoryPipeUtils.GetBufferSize(typeof(IPipeCallBack).GetMethod(nameof(IPipeCallBack.ResetTrackMap))), true));
            ObserveResetTrackmap = trackmapResetPipe.ObserveValue.Select(_ => Unit.Default).ObserveOnSafe(ctx);
            var analyticsModelPipe = _disposables.AddNew(new ReceiveMemoryPipe<IpcValueWrapper<bool>>(chanId,
                nameof(IPipeCallBack.RequestAnalyticsModel),
                MemoryPipeUtils.GetBufferSize(typeof(IPipeCallBack).GetMethod(nameof(IPipeCallBack.RequestAnalyticsModel))), true));
            // Fed by the RequestAnalyticsModel pipe; each message becomes one Unit, whatever bool
            // it carried.
            ObserveResetRequestAnalyticsModel =
                analyticsModelPipe.ObserveValue.Select(_ => Unit.Default).ObserveOnSafe(ctx);
            var requestInitialConfigPipe = _disposables.AddNew(new ReceiveMemoryPipe<IpcValueWrapper<long>>(chanId,
                nameof(IPipeCallBack.RequestInitialConfigure),
                MemoryPipeUtils.GetBufferSize(typeof(IPipeCallBack).GetMethod(nameof(IPipeCallBack.RequestInitialConfigure))), true));
            ObserveRequestInitialConfig = requestInitialConfigPipe.ObserveValue.Select(it => it.Value).ObserveOnSafe(ctx);
            var setUserIdPipe = _disposables.AddNew(new ReceiveMemoryPipe<IpcValueWrapper<string>>(chanId,
                nameof(IPipeCallBack.SetUserId),
                MemoryPipeUtils.GetBufferSize(typeof(IPipeCallBack).GetMethod(nameof(IPipeCallBack.SetUserId))), true));
            // Unwraps the string from SetUserId messages; the value is passed on without any
            // check.
            ObserveSetUserId = setUserIdPipe.ObserveValue.Select(it => it.Value).ObserveOnSafe(ctx);

            var requestChannelSettingsPipe = _disposables.AddNew(new ReceiveMemoryPipe<ChannelSettingsModel>(chanId,
                nameof(IPipeCallBack.RequestChannelSettings),
                MemoryPipeUtils.GetBufferSize(typeof(IPipeCallBack).GetMethod(nameof(IPipeCallBack.RequestChannelSettings))), true));
            ObserveRequestChannelSettings = requestChannelSettingsPipe.ObserveValue.ObserveOnSafe(ctx);
        }

        public void SetOnNewRecord(string name)
        {

        }

        public void SetOnRecordDone(string name)
        {

        }

        /// <summary>
        /// Sends a rebuilt copy rather than the argument itself. DateTime.MinValue in
        /// RecordingStart or in any EventTime is replaced by CDateTime.DateTime.Min, and a null
        /// Number becomes -1. A null objVaEvents throws NullReferenceException, and a null Events
        /// collection makes Select throw ArgumentNullException; in both cases nothing is sent.
        /// </summary>
        public void SetEvents(EventModelsCollection objVaEvents)
        {
            // Example: an event with Number null and EventTime DateTime.MinValue goes out with
            // Number -1 and EventTime CDateTime.DateTime.Min, while an event with Number 3 and a
            // real time keeps both values unchanged.
            EventModelsCollection eventModels = new EventModelsCollection()
            {
                RecordingName = objVaEvents.RecordingName,
                RecordingPath = objVaEvents.RecordingPath,
                RecordingStart = objVaEvents.RecordingStart == DateTime.MinValue ? CDateTime.DateTime.Min : objVaEvents.RecordingStart,
                Events = objVaEvents.Events.Select(e =>
                    new EventModel()
                    {
                        EventType = e.EventType,
                        Rule = e.Rule,
                        Origin = e.Origin,
                        EventName = e.EventName,
                        EventTime = e.EventTime == DateTime.MinValue ? CDateTime.DateTime.Min : e.EventTime,
                        Number = e.Number ?? -1,
                        EventFrameId = e.EventFrameId,
                        Object = e.Object,
                        Description = e.Description,
                        EventTimestamp = e.EventTimestamp
                    }).ToArray()
            };

            // ToArray has already materialized the events, so the message reflects the source
            // collection at call time, not later changes to it.
            _eventsSender.Send(eventModels);
        }


        /// <summary>
        /// The string sent is whatever chanId the caller passes, not the channel id given to the
        /// constructor.
        /// </summary>
        public void DropRequest(string chanId)
        {
            _dropSender.Send(new IpcValueWrapper<string>(chanId));
        }

        /// <summary>
        /// The enum is boxed in IpcValueWrapper because this pipe is typed on the wrapper, not on
        /// ERecStatuses itself.
        /// </summary>
        public void SetRecState(ERecStatuses recStat)
        {
            _recStateSender.Send(new IpcValueWrapper<ERecStatuses>(recStat));
        }

        /// <summary>
        /// A signal-only message whose payload is always true, as in RemoveRequest and
        /// DoubleClickRequest. The contract method name behind the pipe is what tells the host what
        /// happened.
        /// </summary>
        public void Start()
        {
            _startSender.Send(new IpcValueWrapper<bool>(true));
        }

        /// <summary>
        /// SnapshotInfo goes out as passed, with no copying or validation.
        /// </summary>
        public void SetSnapshot(SnapshotInfo inf)
        {
            _snapshotSender.Send(inf);
        }

        public void SetTrackMap(SnapshotInfo inf)
        {
            _trackmapSender.Send(inf);
        }

        /// <summary>
        /// Unlike Start, the bool here carries meaning, and false is sent as readily as true.
        /// </summary>
        public void ShowNoSignal(bool nosignal)
        {
            _noSignalSender.Send(new IpcValueWrapper<bool>(nosignal));
        }

        public void SetAnalyticsModel(AnalyticsModel model)
        {
            _analyticsModelSender.Send(model);
        }

        /// <summary>
        /// The message string is wrapped and sent as given, on the SetSourceError pipe.
        /// </summary>
        public void SetSourceError(string msg)
        {
            _sourceErrorSender.Send(new IpcValueWrapper<string>(msg));
        }

        /// <summary>
        /// isRequired is forwarded as the wrapped bool; no check is made before sending.
        /// </summary>
        public void AuthorizationRequest(bool isRequired)
        {
            _authorizationSender.Send(new IpcValueWrapper<bool>(isRequired));
        }

        public void RemoveRequest()
        {
            _removeSender.Send(new IpcValueWrapper<bool>(true));
        }

        public void DoubleClickRequest()
        {
            _doubleClickSender.Send(new IpcValueWrapper<bool>(true));
        }

        /// <summary>
        /// statServiceId travels on the VideoArchiveRequest pipe, so the host receives it under
        /// that contract name even though this method is called ArchiveRequest.
        /// </summary>
        public void ArchiveRequest(Guid statServiceId)
        {
            _videoArchiveSender.Send(new IpcValueWrapper<Guid>(statServiceId));
        }

        /// <summary>
        /// HeatMapModel is sent as its own pipe type, without a wrapper or a rebuilt copy, unlike
        /// SetEvents.
        /// </summary>
        public void SetHeatmap(HeatMapModel heatmap)
        {
            _heatmapSender.Send(heatmap);
        }

        /// <summary>
        /// The whole array is wrapped in a single IpcValueWrapper and sent as one message rather
        /// than one message per element.
        /// </summary>
        public void SetHistogram(HistogramModel[] histogram)
        {
            _histogramSender.Send(new IpcValueWrapper<HistogramModel[]>(histogram));
        }

        /// <summary>
        /// Disposes the CompositeTrack, which holds every send and receive pipe created in the
        /// constructor; no pipe is released individually.
        /// </summary>
        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
