/*
 * Connects one video channel to an external player process and to a service-side client through
 * two IPC hosts, with configuration managers feeding both. The constructor builds the managers,
 * hosts, a private event-loop scheduler and the pipe flow, but wires almost every subscription
 * only once the player IPC host first reports ready. From then on, configuration streams are
 * pushed to the player only after the pipe flow has signalled init and the player has asked for
 * init. Replies and requests from the player are relayed to the service host and exposed as
 * observables. Public methods send single commands to the player. Dispose stops the pipe,
 * completes the subjects and releases everything held in the shared track.
 */
using Loggers;
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.ServiceProcess;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Common.Utils;
using Ixnotro.Core.Configs;
using Ixnotro.Core.Configs.PlayBack;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Results;
using Ixnotro.Core.Interfaces.Records;
using Ixnotro.Storage.Configs;

using Player.Contracts;

using BrandContract;

using NotificationService.Contract;
using UtilsCommon;
using UtilsDisposables;
using UtilsIPC;
using Id = UtilsCommon.Id<Ixnotro.Common.Types.ICoreChannelConfigModel>;


namespace Ixnotro.Core.Engine
{
    /// <summary>
    /// Owns its managers, IPC hosts, scheduler and subscriptions through _disposables, so a single
    /// Dispose releases all of them.
    /// </summary>
    internal class VideoChannel : DisposableBase, IVideoChannel, IServiceVideoChannel
    {
        /// <summary>
        /// Emits Unit once, on the player host's first ready signal, and replays it to later
        /// subscribers because the source is Take(1) with ReplayShare.
        /// </summary>
        public IObservable<Unit> ObserveChannelIpcReady { get; }

        internal string WebCamAddress { get; }

        /// <summary>
        /// Holds the merged stream of player requests that is pushed once IPC is ready; replaying
        /// one item lets a subscriber that arrives later still receive that stream.
        /// </summary>
        private readonly ISubject<IObservable<PlayerServiceResult.Result>> _subjChannelResult =
            new ReplaySubject<IObservable<PlayerServiceResult.Result>>(1);

        /// <summary>
        /// Replays the last readiness value, so a caller that subscribes after PrepareToShutdown
        /// still sees true, whether it came from the player or was raised at once.
        /// </summary>
        private readonly ISubject<bool> _subjShutdownReady = new ReplaySubject<bool>(1);

        /// <summary>
        /// Concat over a stream of streams waits for IPC ready and then flattens the state
        /// manager's sequence; nothing is emitted before the player host is ready.
        /// </summary>
        public IObservable<ChannelStates> ObservePlayerState => Observable.Concat(
            ObserveChannelIpcReady.Select(_ => _stateManager.ObservePlayerState,
                (Exception e) => { LoggerEx.Log(e); }));

        /// <summary>
        /// Analytics and preset models are observed on the channel's own event-loop scheduler
        /// instead of the IPC thread.
        /// </summary>
        public IObservable<AnalyticsModel> ObserveAnalyticsModel => _playerIpcServer.
            ObserveSetAnalyticsModel.ObserveOnSafe(_syncCtx);

        public IObservable<AnalyticsInfoModel> ObservePresetModel => _playerIpcServer.
            ObserveSetPresetModel.ObserveOnSafe(_syncCtx);

        /// <summary>
        /// Switch follows the most recently pushed request stream and drops the one before it.
        /// </summary>
        public IObservable<PlayerServiceResult.Result> ObserveChannelRequest => _subjChannelResult.Switch();

        public IObservable<string> ObserveDrop => _playerIpcServer.ObserveDropRequest;

        public IObservable<int> ObserveChanelPermission => _subjPermission;

        /// <summary>
        /// Null batches and batches with a null or empty Events array are dropped; the constructor
        /// forwards to the service host through the same filter.
        /// </summary>
        public IObservable<EventModelsCollection> ObserveEvents => _playerIpcServer.ObserveSetEvents.Where(i => i != null && (i.Events?.Length ?? 0) > 0);


        public IObservable<Common.Types.RecordingStatusModel> ObserveRecordingState => _playerIpcServer.ObserveRecordingState.Repeat(1);

        /// <summary>
        /// Each snapshot is tagged with the channel id parsed as a Guid; if Id.Value is not in Guid
        /// form, Guid.Parse throws and the sequence ends with that error.
        /// </summary>
        public IObservable<SnapshotModel> ObserveSnapshot => _playerIpcServer.ObserveSetSnapshot
                    .Select(it => new SnapshotModel(Guid.Parse(Id.Value), it.Bytes)).Where(i => i != null);

        public IObservable<SnapshotModel> ObserveTrackMap => _playerIpcServer.ObserveSetTrackMap
                    .Select(it => new SnapshotModel(Guid.Parse(Id.Value), it.Bytes)).Where(i => i != null);

        public IObservable<ResetModel> ObserveAnalyticsResetModel => _playerIpcServer.
            ObserveSetAnalyticsReset.ObserveOnSafe(_syncCtx);

        /// <summary>
        /// Comes from the model passed to the constructor; the player host and the service host are
        /// both keyed by its Value.
        /// </summary>
        public Id Id { get; }
        public IObservable<string> ObserveName => _subjName;

        /// <summary>
        /// Receives a name only when a pushed configuration changes the name, and replays the
        /// latest one to new subscribers.
        /// </summary>
        private readonly ReplaySubject<string> _subjName = new ReplaySubject<string>(1);
        /// <summary>
        /// Starts with a fixed value so that the first init request can send a permission before
        /// any configuration has arrived; configuration updates replace it.
        /// </summary>
        private readonly BehaviorSubject<int> _subjPermission = new BehaviorSubject<int>(33554432);
        /// <summary>
        /// Holds every owned manager, host, scheduler and subscription; Dispose releases it and
        /// logs each failure instead of throwing.
        /// </summary>
        private readonly CompositeTrack _disposables = new CompositeTrack();
        private readonly CompositeTrack _syncDisp = new CompositeTrack();

        private readonly ISubject<long> _initialConfigureRequested =
            new ReplaySubject<long>(1);

        /// <summary>
        /// Taken from the model's CreateTime at construction and never changed.
        /// </summary>
        public DateTime CreationTime { get; }
        public IObservable<HistogramModelData[]> ObserveHistogram => _playerIpcServer.ObserveSetHistogram.
            Where(i => i != null);

        public IObservable<HeatMapModel> ObserveHeatmap => _playerIpcServer.ObserveSetHeatmap;

        public IObservable<string> ObserveNewRecording => _playerIpcServer.ObserveNewRecording;
        public IObservable<string> ObserveRecordingDone => _playerIpcServer.ObserveRecordingDone;
        public IObservable<bool> ObserveShutdownReady => _subjShutdownReady;

        /// <summary>
        /// Starts from the model and is overwritten each time a playback configuration is pushed to
        /// the player.
        /// </summary>
        public bool Configured { get; private set; }

        /// <summary>
        /// Number of channels the engine holds, set by the engine whenever its list changes.
        /// </summary>
        public int ChannelsCount { get; internal set; }
        /// <summary>
        /// The last video context sent to the player. It is resent on each init request and each
        /// playback push, so a player that asks again gets the current context; null input is
        /// replaced by this same None context with zero values and an empty menu.
        /// </summary>
        private VideoPipeContext
            _lastContext = new VideoPipeContext(VideoContextType.None, 0, new MenuItemModel[0], 0);
        private readonly global::NotificationService.Contract.INotificationService _notificationService;
        private readonly IServiceResources _resources;
        /// <summary>
        /// Scheduler supplied by the caller; most sends to the player are marshalled onto it.
        /// </summary>
        private readonly IScheduler _ctx;
        /// <summary>
        /// Private EventLoopScheduler created per channel, used by the pipe flow and for analytics
        /// and preset models.
        /// </summary>
        private readonly IScheduler _syncCtx;
        private IVideoFlow _pipeFlow;
        private string _lastUserId;
        private StateManager _stateManager;
        private readonly ChannelConfigManager _confManager;
        /// <summary>
        /// Shared, replayed signal that the player has asked for its configuration; pushes and
        /// OnReady wait on it.
        /// </summary>
        private readonly IObservable<Unit> obsRequestInit;
        private ChannelStorageConfigManager _channelStorageConfigManager;
        private readonly PlayerIpcHost _playerIpcServer;
        private readonly ChannelServerHost _serviceIpcServer;
        /// <summary>
        /// Builds the channel through the protected constructor; identity and settings are read
        /// from conf.
        /// </summary>
        public static VideoChannel Create(Id id, string path,
            IObservable<ConfigsPair<CoreConfigModel>> obsGlobalConfig,
            IObservable<SessionChangeReason> obsSessions,
            global::NotificationService.Contract.INotificationService notificationService,
            IUiCfgManager uiCfgMngr,
            IServiceResources resources, IObservable<string> observeUserId,
            CoreChannelConfigModel conf, IScheduler ctx)
        {
            var contextPath = new System.IO.DirectoryInfo(path);

            return new VideoChannel(conf, path, obsGlobalConfig,
            obsSessions, notificationService,
             uiCfgMngr, resources, observeUserId, ctx);
        }

        /// <summary>
        /// Runs in two stages: immediate construction of managers, hosts and the pipe flow, then
        /// deferred wiring inside the first IPC-ready callback.
        /// </summary>
        protected VideoChannel(CoreChannelConfigModel model, string path,
            IObservable<ConfigsPair<CoreConfigModel>> obsGlobalConfig,
            IObservable<SessionChangeReason> obsSessions,
            global::NotificationService.Contract.INotificationService notificationService,
            IUiCfgManager uiCfgMngr,
            IServiceResources resources,
            IObservable<string> observeUserId,
            IScheduler ctx)
        {
            Configured = model.Configured;
            var id = Id = model.Id;
            var mediaId = Id.ToString();

            var storageConfigManager = _disposables.
                AddNew(StorageConfigManager.Get());
            _channelStorageConfigManager = _disposables.
                AddNew(ChannelStorageConfigManager.Get(mediaId, resources));

            var recordingConfManager = _disposables.AddNew(RecordingConfigManager.Get(mediaId));
            // Drops updates whose Current equals Previous under the type's != operator, so an
            // unchanged configuration is not sent again; the same filter is applied to the channel
            // storage and recording streams below.
            var observeStorageConfig = storageConfigManager.ObserveConfig
                .Where(i => i.Current != i.Previous, (Exception e) => { LoggerEx.Log(e); })
                .Select(i => i.Current, (Exception e) => { LoggerEx.Log(e); });

            var observeChannelStorageConfig = _channelStorageConfigManager
                .ObserveConfig
                .Where(i => i.Current != i.Previous, (Exception e) => { LoggerEx.Log(e); })
                .Select(i => i.Current, (Exception e) => { LoggerEx.Log(e); });

            var observeRecordingConfig = recordingConfManager.ObserveConfig
                .Where(i => i.Current != i.Previous, (Exception e) => { LoggerEx.Log(e); })
                .Select(i => i.Current, (Exception e) => { LoggerEx.Log(e); });

            LoggerEx.LogDebug($"Channel ctor name: {model.Name} id: {model.Id}");

            // Null unless the playback configuration is a webcam configuration.
            WebCamAddress = GetWebcamAddress(model);
            _resources = resources;
            _ctx = ctx;

            CreationTime = model.CreateTime;


            // The state manager reads player state from this host, so the host is created first.
            _playerIpcServer = _disposables.AddNew(new PlayerIpcHost(ctx, Id.Value));
            _stateManager = new StateManager(Id, _playerIpcServer);

            _notificationService = notificationService;
            _serviceIpcServer = _disposables.AddNew(new ChannelServerHost(ctx, id.Value));
            _syncCtx = _disposables.AddNew(new EventLoopScheduler());
            // The pipe flow runs on the private scheduler and reports init through ObserveInit,
            // which gates most pushes below.
            _pipeFlow = _disposables.AddNew(new VideoPipeFlow(Id, _syncCtx, obsSessions,
                false, _stateManager));

            _confManager = _disposables.AddNew(ChannelConfigManager.Get(id.Value));
            var recConfManager = _disposables.AddNew(RecordingConfigManager.Get(id.Value));
            var storConfManager = _disposables.AddNew(ChannelStorageConfigManager.Get(id.Value, resources));

            // Replays one item, so once the player has asked for init, streams subscribed later
            // still see it.
            var subjRequestInit = new ReplaySubject<Unit>(1);
            var obsConfig = _confManager.ObserveConfig;
            // ReplayShare lets the many CombineLatest chains below share one subscription to the
            // pipe's init signal and see its last value.
            var obsInit = _pipeFlow.ObserveInit.ReplayShare();

            var obsRecConfig = recConfManager.ObserveConfig.ReplayShare();
            obsRequestInit = subjRequestInit.ReplayShare();

            // Only the first ready signal counts, so the wiring callback below runs a single time
            // for the life of the channel.
            var onIpcReady = _playerIpcServer.ObserveReady.Take(1).ReplayShare();


            ObserveChannelIpcReady = onIpcReady.Select(i => Unit.Default);
            // Relays each non-null player state, converted, to the service host; a null state is
            // only logged.
            Observable.Concat(onIpcReady.Select(_ => _stateManager.ObservePlayerState))
                .Subscribe(i =>
                {
                    if (i != null)
                        _serviceIpcServer.SendChannelState(i.Convert());
                    else
                        LoggerEx.LogDebug("CHANNEL state: NULL");
                }, (Exception e) => { LoggerEx.Log(e); }, _disposables);

            // All remaining wiring happens here, after the player IPC host is ready, because every
            // stream below talks to the player through that host.
            onIpcReady.Subscribe(__ =>
            {
                // The pipe is started before the init-request subscription is made.
                _pipeFlow.StartPipe();

                _playerIpcServer.ObserveRequestInit.ObserveOnSafe(_ctx).Subscribe(_ =>
                {
                    LoggerEx.LogDebug("Request playback config from the player");
                    subjRequestInit.OnNext(Unit.Default);
                }, (Exception e) => { LoggerEx.Log(e); }, _disposables);

                // CombineLatest with a selector returning the left value fires once both sides
                // have a value and again on each new value from either. For example, two init
                // requests after pipe init resend the context, permission and UI refresh twice.
                obsRequestInit.CombineLatest(obsInit, (c, a) => c)
                    .Subscribe(_ =>
                    {
                        LoggerEx.LogDebug($"SET VIDEO CONTEXT last context == null {_lastContext == null}   HWND: {_lastContext?.Hwnd ?? 0}");
                        _playerIpcServer.SendSetVideoContext(_lastContext);
                        SendPermission(_subjPermission.Value);
                        uiCfgMngr.Update();
                    }, (Exception e) => { LoggerEx.Log(e); }, _disposables);

                // UI configuration is sent only after pipe init; a new init value resends the last
                // UI configuration.
                uiCfgMngr.ObserveUiConfig.CombineLatest(obsInit, (c, a) => c)
                    .ObserveOnSafe(ctx).Subscribe(c => _playerIpcServer.SendUiConfig(c),
                    (Exception e) => { LoggerEx.Log(e); }, _disposables);

                // Storage configuration waits for both pipe init and an init request; a later init
                // request resends the latest configuration. The two blocks that follow use the
                // same gate.
                observeStorageConfig.CombineLatest(obsInit, (c, a) => c)
                .CombineLatest(obsRequestInit, (c, a) => c)
                .ObserveOnSafe(ctx).Subscribe(c =>
                {
                    var strConf = c.CreateStorageConfigModel();

                    _playerIpcServer.SendStorageConfig(strConf);
                }, (Exception e) => { LoggerEx.Log(e); }, _disposables);

                observeChannelStorageConfig.CombineLatest(obsInit, (c, a) => c)
                .CombineLatest(obsRequestInit, (c, a) => c)
                .ObserveOnSafe(ctx).Subscribe(c =>
                {
                    var strConf = c.CreateStorageConfigModel();
                    _playerIpcServer.SendChannelStorageConfig(strConf);
                }, (Exception e) => { LoggerEx.Log(e); }, _disposables);

                observeRecordingConfig.CombineLatest(obsInit, (c, a) => c)
                .CombineLatest(obsRequestInit, (c, a) => c)
                .ObserveOnSafe(ctx).Subscribe(c =>
                {
                    var strConf = c.CreateCoreRecordingModel();
                    _playerIpcServer.SendSetCoreRecordingConfig(strConf);
                }, (Exception e) => { LoggerEx.Log(e); }, _disposables);

                // Playback configuration uses the same two-way gate, so the player never receives
                // it before it has asked for init.
                var obsSetPb = obsConfig
                    .CombineLatest(obsInit, (c, a) => c)
                    .CombineLatest(obsRequestInit, (c, a) => c)
                    .ObserveOnSafe(ctx);

                obsSetPb
                    .Subscribe(c =>
                    {
                        Configured = c.Current.Configured;
                        var playbackConfig = c.Current.Playback.CreatePlaybackModel();
                        // Previous is null for the first configuration, and then null is sent as
                        // the previous playback model.
                        var prevPlaybackConfig = c.Previous?.Playback.CreatePlaybackModel();
                        LoggerEx.LogDebug($"Send config to the player. is disabled:{playbackConfig.Disabled}");
                        // The player receives playback first, then histogram, online flag, name,
                        // configured flag and the last video context, in that order.
                        _playerIpcServer.SendSetPlaybackConfig(playbackConfig, prevPlaybackConfig);
                        _playerIpcServer.SendSetHistogrammDisabled(c.Current.HistogramDisabled);
                        _playerIpcServer.SendSetIsOnline(c.Current.Online);
                        _playerIpcServer.SendSetName(c.Current.Name);
                        _playerIpcServer.SendConfigured(c.Current.Configured);
                        _playerIpcServer.SendSetVideoContext(_lastContext);
                        uiCfgMngr.Update();
                    }, (Exception e) => { LoggerEx.Log(e); }, _disposables);

                // Global settings carry the location permission and metric-unit choice; they are
                // gated on init and the init request like the channel configuration.
                obsGlobalConfig.CombineLatest(obsInit, (c, a) => c)
                .CombineLatest(obsRequestInit, (c, a) => c)
                .ObserveOnSafe(ctx)
                .Subscribe(c =>
                {
                    LoggerEx.LogDebug("Send location permissions to the player");
                    _playerIpcServer.SendLocationPermissiond(c.Current.Perm);
                    _playerIpcServer.SendUseMetrics(c.Current.UseMetricUnits);
                }, (Exception e) => { LoggerEx.Log(e); }, _disposables);

                // Passes only when the name differs from Previous; with no previous configuration
                // it passes unless the current name is also null. A new init value re-emits the
                // same pair, which passes again if the names differ.
                obsConfig.CombineLatest(obsInit, (c, a) => c)
                .Where((i) => i.Current.Name != i.Previous?.Name).ObserveOnSafe(ctx).Subscribe(it =>
                 {
                     _subjName.OnNext(it.Current.Name);
                     _serviceIpcServer.SendName(it.Current.Name);
                 }, (Exception e) => { LoggerEx.Log(e); }, _disposables);

                // Each service-host request below is forwarded only after pipe init; because of
                // CombineLatest, a new init value replays the last request.
                _serviceIpcServer.ObserveMainWindow.CombineLatest(obsInit, (c, a) => c)
                .Subscribe(it => _playerIpcServer.SendMainWindow(it),
                    (Exception e) => { LoggerEx.Log(e); }, _disposables);

                _serviceIpcServer.ObserveRequestAnalyticsModel.CombineLatest(obsInit, (c, a) => c)
                .Subscribe(it =>
                {
                    RequestAnalyticsModel();
                }, (Exception e) => { LoggerEx.Log(e); }, _disposables);

                _serviceIpcServer.ObserveRequestPresetModel.CombineLatest(obsInit, (c, a) => c)
                .Subscribe(it =>
                {
                    LoggerEx.Log("_serviceIpcServer.ObserveRequestPresetModel");
                    RequestPresetModel();
                }, (Exception e) => { LoggerEx.Log(e); }, _disposables);

                _serviceIpcServer.ObserveRequestChannelSettings.CombineLatest(obsInit, (c, a) => c)
                .Subscribe(it => RequestChannelSettings(it.Value1, it.Value2),
                    (Exception e) => { LoggerEx.Log(e); }, _disposables);

                _serviceIpcServer.ObserveRequestSnapshot.CombineLatest(obsInit, (c, a) => c)
                .Subscribe(it =>
                {
                    RequestSnapshot();
                }, (Exception e) => { LoggerEx.Log(e); }, _disposables);

                _serviceIpcServer.ObserveRequestTrackMap.CombineLatest(obsInit, (c, a) => c)
                .Subscribe(it =>
                {
                    RequestTrackMap();
                }, (Exception e) => { LoggerEx.Log(e); }, _disposables);

                _serviceIpcServer.ObserveResetTrackMap.CombineLatest(obsInit, (c, a) => c)
                .Subscribe(it =>
                {
                    ResetTrackMap();
                }, (Exception e) => { LoggerEx.Log(e); }, _disposables);

                // A null context from the service host is replaced by a None context with zero
                // values, the same default SetVideoPipeContext uses, and the result is stored
                // before being sent.
                _serviceIpcServer.ObserveVideoPipeContext.CombineLatest(obsInit, (c, a) => c).
            ObserveOnSafe(_ctx).
            Subscribe(it =>
            {
                _lastContext = it ?? new VideoPipeContext(
                    VideoContextType.None, 0, new MenuItemModel[0], 0);
                _playerIpcServer.SendSetVideoContext(_lastContext);
            }, (Exception e) => { LoggerEx.Log(e); }, _disposables);

                // Each request maps to the player's reply observable; Switch keeps only the newest
                // pending reply, which is passed back to the service host.
                _serviceIpcServer.ObserveReturnAnalyticsModel.CombineLatest(obsInit, (c, a) => c)
                .Select(a => _playerIpcServer.SendReturnAnalyticsModel(true),
                    (Exception e) => { LoggerEx.Log(e); }).Switch()
                .Subscribe(it => _serviceIpcServer.ReturnAnalyticsModel(it),
                    (Exception e) => { LoggerEx.Log(e); }, _disposables);


                // Errors here are logged with the channel id.
                observeUserId.CombineLatest(obsInit, (c, a) => c)
                .Subscribe(i => SetUserId(i),
                    (Exception e) => { LoggerEx.Log(e, Id.ToString()); }, _disposables);

                // Two subscriptions read the same configuration: this one sends the permission to
                // the player.
                obsConfig.CombineLatest(obsInit, (c, a) => c)
                .ObserveOnSafe(ctx).Subscribe(i =>
                {
                    SendPermission(i.Current.Permissions);
                }, (Exception e) => { LoggerEx.Log(e); }, _disposables);

                // This one updates the replayed permission and tells the service host.
                obsConfig.CombineLatest(obsInit, (c, a) => c)
                .ObserveOnSafe(ctx).Subscribe(i =>
                {
                    _subjPermission.OnNext(i.Current.Permissions);
                    _serviceIpcServer.SendPermission(i.Current.Permissions);
                }, (Exception e) => { LoggerEx.Log(e); }, _disposables);

                // Compares changed recording configuration with the player's latest recording
                // state. When the configured status ranks above the reported status, a
                // notification for this channel and the last user id is added; otherwise it is
                // removed.
                obsRecConfig
                    .Where(i => i.Current != i.Previous)
                    .Select(i => i.Current)
                    .CombineLatest(_playerIpcServer.ObserveRecordingState,
                        (c, s) => new { config = c, state = s })
                    .ObserveOnSafe(ctx)
                    .Subscribe(it =>
                    {
                        var notification = new ChannelRecordingNotifyModel(
                             Id.Value, _lastUserId);

                        if (it.config.Status > it.state.Status)
                            _notificationService.AddNotification(notification, "");
                        else _notificationService.RemoveNotification(notification.Id,
                        "", 0);
                    }, (Exception e) =>
                    {
                        LoggerEx.Log(e);
                    }, _disposables);

                // Merges double-click, remove and video-archive requests into one result stream,
                // pushed once into the replayed subject that ObserveChannelRequest switches to.
                _subjChannelResult.OnNext(Observable.Merge(new IObservable<PlayerServiceResult.Result>[]{
                     _playerIpcServer.ObserveDoubleClickRequest.Select(a => PlayerServiceResult.Result.
                     ReturnWithDoubleClick(Unit.Default), (Exception e) =>
                     {
                         LoggerEx.Log(e);
                     }),
                     _playerIpcServer.ObserveRemoveRequest.Select(a => PlayerServiceResult.Result.
                      ReturnWithRequestRemove(Unit.Default),
                      (Exception e) =>
                      {
                          LoggerEx.Log(e);
                      }),
                     _playerIpcServer.ObserveVideoArchiveRequest.
                     Select(PlayerServiceResult.Result.ReturnWithRequestVideoArchive,
                     (Exception e) =>
                     {
                         LoggerEx.Log(e);
                     }),
                }).ObserveOnSafe(ctx));

                // When the player confirms shutdown, the pipe is stopped before readiness is
                // signalled.
                _playerIpcServer.ObserveShutdownReady
                .Subscribe(_ =>
                {
                    LoggerEx.LogDebug("Shutdown ready from player pipe");
                    _pipeFlow.StopPipe();
                    _subjShutdownReady.OnNext(true);
                }, (Exception e) =>
                {
                    LoggerEx.Log(e);
                }, _disposables);

                // A restart request from the player restarts the pipe flow.
                _playerIpcServer.ObserveRestart
                    .Subscribe(_ =>
                    {
                        LoggerEx.LogDebug("Restart from player pipe");
                        _pipeFlow.Restart();
                    }, (Exception e) =>
                    {
                        LoggerEx.Log(e);
                    }, _disposables);

                // Double-click, remove and video-archive requests are also relayed directly to the
                // service host, alongside the merged result stream.
                _playerIpcServer.ObserveDoubleClickRequest
                    .Subscribe((i) => { _serviceIpcServer.SendDoubleClick(i); }, (Exception e) =>
                    {
                        LoggerEx.Log(e);
                    }, _disposables);

                _playerIpcServer.ObserveRemoveRequest
                    .Subscribe((i) => { _serviceIpcServer.SendRequestRemove(i); }, (Exception e) =>
                    {
                        LoggerEx.Log(e);
                    }, _disposables);

                _playerIpcServer.ObserveVideoArchiveRequest
                    .Subscribe((i) => { _serviceIpcServer.SendRequestVideoArchive(i); }, (Exception e) =>
                    {
                        LoggerEx.Log(e);
                    }, _disposables);

                // Player recording states are relayed to the service host as they arrive.
                _playerIpcServer.ObserveRecordingState.Repeat(1)
                    .Subscribe(i => _serviceIpcServer.SendRecordingState(i), (Exception e) =>
                    {
                        LoggerEx.Log(e);
                    }, _disposables);

                // Analytics and preset models, already observed on the private scheduler, are
                // relayed to the service host.
                ObserveAnalyticsModel
                    .Subscribe(i => _serviceIpcServer.SendAnalyticsModel(i), (Exception e) =>
                    {
                        LoggerEx.Log(e);
                    }, _disposables);

                ObservePresetModel
                    .Subscribe(i => _serviceIpcServer.SendPresetModel(i), (Exception e) =>
                    {
                        LoggerEx.Log(e);
                    }, _disposables);

                _playerIpcServer.ObserveDropRequest.ObserveOnSafe(_ctx)
                    .Subscribe(i => _serviceIpcServer.SendDrop(i), (Exception e) =>
                    {
                        LoggerEx.Log(e);
                    }, _disposables);

                // Host address values reported by the player are written into the channel
                // configuration manager.
                _playerIpcServer.ObserveHostAddress.ObserveOnSafe(ctx)
                .Subscribe((i) => _confManager.SetHostAddress(i.Value1, i.Value2), (Exception e) =>
                {
                    LoggerEx.Log(e);
                }, _disposables);

                // The player marking the channel configured is recorded in the configuration
                // manager.
                _playerIpcServer.ObserveUserConfigured.ObserveOnSafe(ctx)
                .Subscribe((_) => _confManager.SetConfigured(), (Exception e) =>
                {
                    LoggerEx.Log(e);
                }, _disposables);

                // Rebuilds a recording configuration from the player's model field by field and
                // saves it; the argument order must match the constructor's parameter order.
                _playerIpcServer.ObserveRecordModel.Subscribe(i =>
                {
                    var newconf = new CoreRecordingConfigModel(
                    i.FileFormat,
                    i.SingleEventTypes,
                    i.LongEventPairs,
                    i.Status,
                    i.TimeIntervals,
                    i.Origin,
                    i.NewRecordOnSingleEvent,
                    i.TimedEventsRecording,
                    i.Bitrate,
                    i.Fps,
                    i.ChunkSize
                    );

                    recConfManager.Save(newconf);
                }, (Exception e) =>
                {
                    LoggerEx.Log(e);
                }, _disposables);

                // Storage settings from the player are rebuilt and saved through the storage
                // manager created in this constructor.
                _playerIpcServer.ObserveStorageModel.Subscribe(i =>
                {
                    var newconf = new ChannelStorageConfigModel(
                    i.VideoArchiveSize,
                    i.SnapshotArchiveSize,
                    i.EventsTypesToStore,
                    i.VideoArchivePath,
                    i.SnapshotsArchivePath,
                    i.RemoveMediaOnDelete
                    );

                    storConfManager.Save(newconf);
                }, (Exception e) =>
                {
                    LoggerEx.Log(e);
                }, _disposables);

                // The player's camera info is written into the channel configuration, including
                // the disable flag.
                _playerIpcServer.ObserveInfoModel
                .Subscribe(i =>
                {
                    LoggerEx.LogDebug($"Disabled: {i.Disable}");
                    _confManager.SetCamConfiguration(i.Name, i.Resolution.GetResolutionModel(), i.StreamType, i.StreamFormat, i.IsHardWare, i.FramesToSkip, i.Disable);
                }, (Exception e) => { LoggerEx.Log(e); }, _disposables);

                // Only webcam playback changes are handled; any other playback type is ignored.
                _playerIpcServer.ObserveChangePlayback.Subscribe(ipcPl =>
                {
                    if (ipcPl is WebCamPlaybackConfigIpc wcPb)
                    {
                        _confManager.SetWebCamPlaybackConfiguration(new ResolutionModel(wcPb.SelectedWidth, wcPb.SelectedHeight), wcPb.IsHardWare);
                    }
                }, (Exception e) => { LoggerEx.Log(e); }, _disposables);

                _playerIpcServer.ObserveSetEvents.Where(i => i != null && (i.Events?.Length ?? 0) > 0).
                    Subscribe(it => _serviceIpcServer.SendEvents(it), (Exception e) => { LoggerEx.Log(e); }, _disposables);

                ObserveSnapshot.Subscribe(i => _serviceIpcServer.SendSnapshot(i), (Exception e) => { LoggerEx.Log(e); }, _disposables);

                ObserveTrackMap.Subscribe(i => _serviceIpcServer.SendTrackMap(i), (Exception e) => { LoggerEx.Log(e); }, _disposables);
            }, (Exception e) => { LoggerEx.Log(e); }, _disposables);

        }

        /// <summary>
        /// Delegates to the channel storage manager and returns its result stream.
        /// </summary>
        public IObservable<bool> SetMediaRemoval(bool deleteMedia)
        => _channelStorageConfigManager.SetMediaRemoval(deleteMedia);

        /// <summary>
        /// True stops the player pipe; false starts it again.
        /// </summary>
        public void Suspend(bool b)
        {
            if (b)
            {
                LoggerEx.Log("suspend channel");
                _pipeFlow.StopPipe();
            }
            else
            {
                LoggerEx.Log("awake channel");
                _pipeFlow.StartPipe();
            }
        }

        /// <summary>
        /// Otherwise the player is asked to prepare; its confirmation comes through
        /// ObserveShutdownReady, which stops the pipe and raises readiness.
        /// </summary>
        public void PrepareToShutdown()
        {
            // Without a running player nobody would answer, so the channel is ready at once.
            if (_pipeFlow.ProcessState == PipeProcessState.NotRunning)
            {
                _subjShutdownReady.OnNext(true);
                return;
            }

            _playerIpcServer.SendPrepateToShutdown(true);
        }

        public void PrepareToDelete()
        {
            // Only notifies the player; nothing else in the channel changes here.
            _playerIpcServer.SendDeleteChannel(true);
        }

        /// <summary>
        /// Wraps the owner handle and settings type into a settings model for the player.
        /// </summary>
        public void RequestChannelSettings(long ownerHandle, SettingsType settingsType)
        {
            _playerIpcServer.SendRequestChannelSettings(new Common.Models.ChannelSettingsModel()
            {
                OwnerHandle = ownerHandle,
                SettingsType = settingsType
            });
        }

        /// <summary>
        /// In-process counterpart of the client's video context message: the context is kept for
        /// later resends and passed to the player.
        /// </summary>
        public void SetVideoPipeContext(VideoPipeContext context)
        {
            // Null becomes the default None context with zero values and an empty menu.
            _lastContext = context ?? new VideoPipeContext(
                VideoContextType.None, 0, new MenuItemModel[0], 0);
            _playerIpcServer.SendSetVideoContext(_lastContext);
        }

        public void SetWainWindowOn(bool ison)
        {
            _playerIpcServer.SendMainWindow(ison);
        }

        /// <summary>
        /// Request methods like this one send a single command; the reply arrives later through the
        /// matching observable, such as ObserveSnapshot or ObserveTrackMap.
        /// </summary>
        public void RequestSnapshot()
        {
            LoggerEx.LogDebug("REQUEST Snapshot");
            _playerIpcServer.SendRequestSnapshot(true);
        }

        public void RequestTrackMap()
        {
            _playerIpcServer.SendRequestTracMap(true);
        }
        public void ResetTrackMap()
        {
            _playerIpcServer.SendResetTrackMap(true);
        }

        public void RequestAnalyticsModel()
        {
            LoggerEx.LogDebug("REQUEST analytics model");
            _playerIpcServer.SendRequestAnalyticsModel(true);
        }

        public void RequestPresetModel()
        {

            LoggerEx.LogDebug("REQUEST preset model caller");
            _playerIpcServer.SendRequestPresetModel(true);
        }

        /// <summary>
        /// The request is deferred by OnReady until the player IPC is ready and has asked for init,
        /// and the player's reply is returned.
        /// </summary>
        public IObservable<AnalyticsModel> ReturnAnalyticsModel()
        {
            LoggerEx.LogDebug("REQUEST Return analytics model call");
            return OnReady(() =>
                    _playerIpcServer.SendReturnAnalyticsModel(true)
                );
        }

        public IObservable<AnalyticsInfoModel> ReturnPresetModel()
        {
            LoggerEx.LogDebug("REQUEST Return preset model call");
            return OnReady(() =>
                    _playerIpcServer.SendReturnPresetModel(true)
                );
        }

        private void OnReady(Action send)
        {

        }

        /// <summary>
        /// Takes the first IPC-ready signal, then the first init request, then calls sender once
        /// and flattens its reply. Nothing is sent until both have happened; for example, a call
        /// made before the player asks for init waits and sends on that request.
        /// </summary>
        private IObservable<T> OnReady<T>(Func<IObservable<T>> sender)
        {
            return ObserveChannelIpcReady.Take(1)
                .Select(_ => obsRequestInit.Take(1), (Exception e) => { LoggerEx.Log(e); })
                .Merge()
                .Take(1).Select(_ => sender(), (Exception e) => { LoggerEx.Log(e); })
                .Merge();


        }

        /// <summary>
        /// The user id is kept for recording notifications and sent to the player.
        /// </summary>
        public void SetUserId(string userId)
        {
            _lastUserId = userId;
            _playerIpcServer.SendSetUserId(_lastUserId);
        }

        private EventTypeModels[] _lastRecentTypes;

        /// <summary>
        /// Sends only when the new array differs element by element, compared with ==, from the
        /// last one sent.
        /// </summary>
        public void SetRecentEventTypes(EventTypeModels[] evntTypes)
        {
            if (!evntTypes.ArrayEquals(_lastRecentTypes, (m1, m2) => m1 == m2))
            {
                _lastRecentTypes = evntTypes;
                _playerIpcServer.SendRecentEventsTypes(evntTypes);
            }
        }

        private string GetWebcamAddress(CoreChannelConfigModel model)
            => (model.Playback as WebCamPlaybackConfigModel)?.Address;


        /// <summary>
        /// Tells the player to stop, then stops the local pipe flow.
        /// </summary>
        private void StopPipe()
        {
            LoggerEx.LogDebug("Send stop to the player");
            _playerIpcServer.SendStop(true);
            _pipeFlow.StopPipe();
        }

        public void SetCredentials(Credentials cred)
        {
            LoggerEx.LogDebug("REQUEST Set cresentials");
            _confManager.SetCredentials(cred);
        }

        internal void SetPermission(int permission)
        {
            LoggerEx.LogDebug("REQUEST set permission");
            // Passes a flag that is true for any positive value together with the raw permission.
            _confManager.SetPermission(permission > 0, permission);
        }

        private void SendPermission(int permission)
        {
            LoggerEx.LogDebug("REQUEST Send permissin");
            _playerIpcServer.SendSetPermission(permission);
        }

        /// <summary>
        /// Stops the pipe first, then completes the subjects so subscribers see the end, then
        /// disposes owned objects and subscriptions, logging any exceptions.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            StopPipe();
            _subjName.OnCompleted();

            _subjPermission.OnCompleted();
            _subjShutdownReady.OnCompleted();
            _subjChannelResult.OnCompleted();

            _disposables.Dispose(e =>
            {
                LoggerEx.Log(e);
            });
            _syncDisp.Dispose(e =>
                {
                    LoggerEx.Log(e);
                });
        }
    }
}
