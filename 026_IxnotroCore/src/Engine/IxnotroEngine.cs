/*
 * Runs a set of video channels behind two IPC servers: one serves the UI and one serves channel
 * state info. The constructor wires incoming IPC requests to engine methods and config changes to
 * outgoing messages. Start loads the configured channels once, signals initialization, and then
 * StartWorkflow keeps the channel list in step with later config changes. The shared list
 * _videoChannels is the single source for every outgoing collection message, and most changes to
 * it happen in callbacks observed on the scheduler _ctx. Replies to initialize, state and
 * permission requests are only produced after Start has signalled initialization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.ServiceProcess;
using System.Threading.Tasks;
using Ixnotro.Backup;
using Ixnotro.Common.Models;
using Ixnotro.Common.Records;
using Ixnotro.Common.Types;
using Ixnotro.Common.Utils;
using Ixnotro.Core.Configs;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Records;
using Ixnotro.Service.Contract;
using Ixnotro.Service.IPC;
using Ixnotro.Storage.Configs;
using Ixnotro.Storage.Interfaces;
using ValvoNia.Interfaces;
using NotificationService.Contract;
using Player.Interfaces;
using UtilsCommon;
using UtilsDisposables;
using UtilsIPC;

namespace Ixnotro.Core.Engine
{
    /// <summary>Main class</summary>
    internal class IxnotroEngine : DisposableBase, ILorvetiaEngine, IServiceLorvetiaEngine
    {
        private const int ReconnectsCount = 5;

        private readonly SerialTrack _startDisposable;
        /// <summary>
        /// Replays its single signal, so anything that subscribes after Start has loaded the
        /// channels still sees that initialization happened.
        /// </summary>
        private readonly ISubject<Unit> _subjInitialized;


        private readonly IServiceLicense _licenseManager;
        private readonly IObservable<SessionChangeReason> _obsSessions;
        private readonly CoreConfigManager _confManager;
        private readonly IObservable<string> _observeUserId;
        private readonly BrandContract.IServiceResources _resources;
        private readonly INotificationService _notificationService;
        private readonly IScheduler _ctx;
        /// <summary>
        /// Current channels. NotifyCollectionChanged builds the collection messages and web camera
        /// lists from it, and DeleteInternal removes entries from it.
        /// </summary>
        private readonly List<VideoChannelIpcState> _videoChannels;
        private readonly EngineIPCServer _server;
        private readonly UIConfigManagerProxy _uiConfMngr;

        private readonly InfoServerHost _stateInfoServer;
        /// <summary>
        /// Starts as an empty array, so subscribers to ObserveCollectionChanged get a value before
        /// any channel is loaded.
        /// </summary>
        private readonly ISubject<Ixnotro.Core.Interfaces.IVideoChannel[]> _subjCoreChannelChanged;
        private readonly ISubject<string[]> _subjWebCameras;

        /// <summary>
        /// Replay of one means a subscriber to ObserveRequestUiPassword that arrives late still
        /// gets the most recent request.
        /// </summary>
        private ISubject<Unit> _subjRequestUIPassword = new ReplaySubject<Unit>(1);

        /// <summary>
        /// Each read of this property builds a new multicast, but the inner replay subject keeps
        /// the signal, so every such observable still reports initialization once Start has fired
        /// it.
        /// </summary>
        public IObservable<Unit> ObserveInitialized => _subjInitialized.Multicast(new ReplaySubject<Unit>(1)).RefCount();
        public IObservable<Ixnotro.Core.Interfaces.IVideoChannel[]> ObserveCollectionChanged => _subjCoreChannelChanged.ReplayShare();
        public IObservable<string[]> ObserveWebCameras => _subjWebCameras.Share();
        internal IObservable<Unit> ObserveRequestUiPassword => _subjRequestUIPassword;

        private readonly ReplaySubject<IObservable<byte[]>> _subjLogs = new ReplaySubject<IObservable<byte[]>>(1);

        private readonly SerialTrack _notifyTrack;

        private readonly CompositeTrack _disposables = new CompositeTrack();

        private readonly IStorageServiceProvider _storage;
        /// <summary>
        /// Replays the last online state given to SetIsOnline to new subscribers of
        /// ObserveIsOnline.
        /// </summary>
        private readonly ISubject<bool> _subjIsOnline = new ReplaySubject<bool>(1);
        /// <summary>
        /// Plain subjects: pings and event types pushed before StartWorkflow subscribes are not
        /// kept.
        /// </summary>
        private readonly ISubject<bool> _subjPingUi = new Subject<bool>();
        private readonly ISubject<EventTypeModels[]> _subjRecentEventsTypes = new Subject<EventTypeModels[]>();

        public IObservable<GlobalConfigIpc> ObserveGlobalConfig => _confManager.ObserveConfig.Select(it => new GlobalConfigIpc(it.Current.ConvertIpc()));
        public IObservable<GlobalConfigIpc> ObserveUiConfig => ObserveGlobalConfig;
        public IObservable<bool> ObserveRequestUiConfig => _uiConfMngr.ObserveRequestUiConfig;
        public IObservable<bool> ObserveIsOnline => _subjIsOnline;

        public IxnotroEngine(int brandId,
                             IServiceLicense licenseManager,
                             IObservable<SessionChangeReason> obsSessions,
                             CoreConfigManager confManager,
                             IStorageServiceProvider storage,
                             IObservable<string> observeUserId,
                             BrandContract.IServiceResources resources,
                             INotificationService notificationService,
                             IScheduler ctx) : base(null)
        {
            // Both tracks belong to _disposables, so disposing the engine also releases the
            // current Start run and the current notification set.
            _startDisposable = _disposables.AddNew(new SerialTrack());
            _notifyTrack = _disposables.AddNew(new SerialTrack());

            Loggers.LoggerEx.Log(Environment.NewLine + "Current version: " + VersionPlatform.GetVersion().Version.ToString());

            _confManager = confManager;
            _storage = storage;
            // The IPC server model gets a one-shot snapshot of the global config. Take(1) ends the
            // sequence after the current value instead of following later changes.
            var serverModel = new EngineIPCServerModel(_ => _confManager.ObserveConfig
                                                               .Take(1)
                                                               .Select(it => new GlobalConfigIpc(it.Current.ConvertIpc()), e => Loggers.LoggerEx.Log(e)));

            _server = _disposables.AddNew(new EngineIPCServer(ctx, serverModel, brandId.ToString()));
            _stateInfoServer = _disposables.AddNew(new InfoServerHost(ctx, brandId.ToString()));
            _uiConfMngr = new UIConfigManagerProxy(_server);
            _licenseManager = licenseManager;
            _obsSessions = obsSessions.Share();
            _observeUserId = observeUserId;
            _resources = resources;
            _notificationService = notificationService;
            _ctx = ctx;
            _videoChannels = new List<VideoChannelIpcState>();
            _subjInitialized = new ReplaySubject<Unit>(1);
            _subjCoreChannelChanged = new BehaviorSubject<Ixnotro.Core.Interfaces.IVideoChannel[]>(new Ixnotro.Core.Interfaces.IVideoChannel[0]);
            _subjWebCameras = new ReplaySubject<string[]>(1);

            //send global config to UI
            _confManager.ObserveConfig
                .Subscribe(i => _server.SendGlobalConfig(new GlobalConfigIpc(i.Current.ConvertIpc())),
                           e => Loggers.LoggerEx.Log(e), _disposables);

            // Only UseMetricUnits is taken from a global config sent by the UI. The other fields
            // of that config are not applied here.
            _server.ObserveSetGlobalConfig
                .Subscribe(it => _confManager.SetUseMetricUnits(it.Value1.UseMetricUnits),
                           e => Loggers.LoggerEx.Log(e), _disposables);

            _server.ObserveUiConfig
                .Subscribe(it => SetUiConfig(it.Value1),
                           e => Loggers.LoggerEx.Log(e), _disposables);

            _server.ObserveChannelCredentials
                .Subscribe(it => SetChannelCredentials(new Id<ICoreChannelConfigModel>(it.Value1), it.Value2),
                           e => Loggers.LoggerEx.Log(e), _disposables);

            _server.ObserveDeleteVideoChannel
                .DoSafe(_ => Loggers.LoggerEx.Log("Channel delete request fromUI"), e => Loggers.LoggerEx.Log(e))
                .Subscribe(i => DeleteVideoChannel(i.Value1, i.Value2),
                           e => Loggers.LoggerEx.Log(e), _disposables);

            _server.ObserveCreateNewChannel
                .Subscribe(it => CreateNewChannel(it.Value1),
                           e => Loggers.LoggerEx.Log(e), _disposables);

            // Initialize requests are only listened to after initialization has been signalled.
            // Each request is answered with the initialized flag and a fresh channel collection.
            ObserveInitialized
                .Select(_ => _server.ObserveRequestInitialize)
                .Concat()
                .Subscribe(_ =>
                {
                    Loggers.LoggerEx.Log("Sending initialized state");
                    _server.SendInitialised(true);
                    NotifyCollectionChanged();
                }, e => Loggers.LoggerEx.Log(e), _disposables);

            _server.ObserveSetGlobalStoragesPath
                .Subscribe(path =>
                {
                    storage.SetSnapshotsPath(path.Value1);
                    storage.SetRecordingsPath(path.Value2);
                }, e => Loggers.LoggerEx.Log(e), _disposables);

            // Checked once, at construction. The missing media pack notification is not
            // re-evaluated later.
            if (!MediaPackChecker.IsOn())
            {
                _notificationService.AddNotification(new MissingMediaPackNotifyModel(), "");
            }

            //channel states for the info server
            var obsInf = ObserveCollectionChanged
                .Select(i => i.Select(ch => ch.ObservePlayerState
                                              .CombineLatest(ch.ObserveName, (state, name) => new { state, name, ch.Id }))
                              .CombineLatest())
                .Switch();

            // After initialization, each ask-changes request from the info server switches to the
            // live channel state stream. From then on, every state or name change is sent without
            // further asks.
            ObserveInitialized
                .Select(_ => _stateInfoServer.ObserveAskChanges)
                .Concat()
                .Select(_ => obsInf, e => Loggers.LoggerEx.Log(e))
                .Switch()
                .Subscribe(i =>
                {
                    Loggers.LoggerEx.LogDebug1("ObserveAskChanges");
                    ChannelStateInf[] infos = i.Select(a =>
                    {
                        // A state the converter cannot map comes back as null and is reported as
                        // EVideoState.Unknown.
                        ChannelState chState = ChannelStateConverter.GetState(a.state);
                        return new ChannelStateInf
                        {
                            Id = a.Id.ToString(),
                            Name = a.name,
                            State = chState?.State ?? EVideoState.Unknown
                        };
                    }).ToArray();
                    _stateInfoServer.SendCollectionInoChanged(infos);
                }, e => Loggers.LoggerEx.LogDebug1(e), _disposables);

            // A permissions ask is answered with the location permissions from the config manager.
            // Each permission value sent also raises a UI password request on
            // _subjRequestUIPassword.
            ObserveInitialized
                .Select(_ => _stateInfoServer.ObserveAskPermissions)
                .Concat()
                .Select(_ => _confManager.ObserveLocationPermissions)
                .Concat()
                .Subscribe(perm =>
                {
                    Loggers.LoggerEx.LogDebug1(Environment.NewLine + "REQUEST PERMISSINS");
                    _stateInfoServer.SendInfoLocationPermissions(perm);
                    _subjRequestUIPassword.OnNext(Unit.Default);
                }, e => Loggers.LoggerEx.LogDebug1(e), _disposables);

            // A settings request is routed to the channel whose id string equals sett.ChannelId.
            // With no match, or a null channel, the request is ignored.
            ObserveInitialized
                .Select(_ => _stateInfoServer.ObserveInfoRequestSettings)
                .Concat()
                .Subscribe(sett =>
                {
                    _videoChannels
                        .FirstOrDefault(i => i.Channel.Id.ToString() == sett.ChannelId)?
                        .Channel?
                        .RequestChannelSettings(sett.Hwnd, sett.Setting);
                }, e => Loggers.LoggerEx.LogDebug1(e), _disposables);
        }

        /// <summary>
        /// Any non-zero value is reported as a set password. For example, 0 sends false and 7 sends
        /// true.
        /// </summary>
        internal void SendUiPassword(uint i)
        {
            var res = i != 0;
            Loggers.LoggerEx.LogDebug1("ui password: " + string.Format("{0}", res));
            _stateInfoServer.SendIsUiPassword(res);
        }

        public void SetUiConfig(UiConfigIpc c)
        { _uiConfMngr.SetUiConfig(c); }

        internal void SetPing(Unit obj)
        {
            _stateInfoServer.SendInfoPing(true);
        }
        /// <summary>
        /// The online state goes to both IPC servers and to ObserveIsOnline, so every listener sees
        /// the same value.
        /// </summary>
        internal void SetIsOnline(bool isOnline)
        {
            _stateInfoServer.SendInfoIsOnline(isOnline);
            _server.SendIsOnline(isOnline);
            _subjIsOnline.OnNext(isOnline);
        }

        /// <summary>
        /// Channel disposal is scheduled on _ctx, where most other list changes happen, and not
        /// done on the caller's thread.
        /// </summary>
        private void Clear()
        {
            Scheduler.Schedule(_ctx, () =>
            {
                try
                {
                    // Iterates over a copy, so the list can change during disposal without
                    // breaking the loop.
                    _videoChannels.ToList().ForEach(v => v.Dispose());
                    _videoChannels.Clear();
                }
                catch (Exception e)
                { Loggers.LoggerEx.Log(e); }
            });
        }

        /// <summary>
        /// Main starter point. It used in Service and in Application
        /// </summary>
        public void Start(IObservable<bool> observeSuspend)
        {
            // All subscriptions of one run are collected in disp, so the run is released as a unit
            // through _startDisposable. A later call to Start attaches a new composite in its
            // place.
            var disp = new CompositeTrack();
            _startDisposable.Disposable = null;
            _startDisposable.Disposable = disp;

            // Suspend or resume is forwarded on _ctx to each channel present at the time of the
            // event.
            observeSuspend
                .ObserveOnSafe(_ctx)
                .Subscribe(i =>
                {
                    _videoChannels.ForEach(ch =>
                    {
                        ch.Channel.Suspend(i);
                    });
                }, e => Loggers.LoggerEx.Log(e), disp);

            // Shared, so the initial load below and StartWorkflow use one subscription to the
            // config manager's channel names.
            var obsChannels = _confManager.ObserveChannels
                .Share()
                .ObserveOn(_ctx);

            //get initial VideoChannels
            obsChannels
                .Select(i =>
                {
                    // Only the first list of names is used for the initial load. A name with no
                    // usable config yields null, and those nulls are filtered out before the
                    // channels are added.
                    return (i.Any())
                         ? i.Select(it => InitialVideoChannel(_confManager.ConfigDir, it), e => Loggers.LoggerEx.Log(e)).ToList()
                         : new List<VideoChannel>();
                })
                .Take(1)
                .ObserveOnSafe(_ctx)
                .Subscribe(initial =>
                {
                    var initInitial = initial.Where(i => i != null);
                    if (initInitial.Any())
                    { _videoChannels.AddRange(initInitial.Select(i => new VideoChannelIpcState(i))); }
                    Loggers.LoggerEx.Log($"Channels was loaded. count:{initInitial.Count()}");

                    // Initialization is signalled only after the initial channels are in
                    // _videoChannels. The request handlers wired in the constructor depend on this
                    // to answer with a loaded list.
                    _subjInitialized.OnNext(Unit.Default);

                    Loggers.LoggerEx.Log("Start workflow");
                    // Later changes to the channel names are handled by StartWorkflow. Its
                    // subscriptions join this run's disp.
                    disp.Add(StartWorkflow(obsChannels));
                    Loggers.LoggerEx.LogDebug1(" _server.SendInitialized(true);");
                    _server.SendInitialised(true);
                    NotifyCollectionChanged();
                }, e => Loggers.LoggerEx.Log(e), disp);

            // Releasing the run also disposes and clears all channels.
            disp.Add(() => Clear());
        }
        /// <summary>
        /// Builds the two long-lived subscriptions of a run and returns them as one disposable: one
        /// forwards recent event types, the other syncs channel objects with the configured names.
        /// </summary>
        private IDisposable StartWorkflow(IObservable<string[]> obschannels)
        {
            CompositeTrack disp = new CompositeTrack();

            //create recent video types
            IObservable<EventTypeModels[]> ob_rectypes = _server.ObserveRecentEventsTypes
                .Select(i => i.Value1, e => Loggers.LoggerEx.Log(e))
                .Merge(_subjRecentEventsTypes)
                .StartWith(new EventTypeModels[][] { new EventTypeModels[0] });

            //translate recent video types to UIservice
            _server.ObservePingUi.Select(i => i.Value1).Merge(_subjPingUi)
                .Buffer(TimeSpan.FromSeconds(4))
                .CombineLatestRight(ob_rectypes, (b, e) => new { pings = b.Count, evntTypes = e })
                .ObserveOnSafe(_ctx)
                .Subscribe(it =>
                {
                    // Event types are passed on only while the UI is pinging. For example, a
                    // window with 2 pings sends the current types to every channel, and a window
                    // with 0 pings sends an empty array.
                    var evtypes = (it.pings > 0) ? it.evntTypes : new EventTypeModels[0];
                    _videoChannels
                       .ForEach(i =>
                       {
                           i.Channel.SetRecentEventTypes(evtypes);
                       }, e => Loggers.LoggerEx.Log(e));
                }, e => Loggers.LoggerEx.Log(e), disp);


            //create connection per channel
            obschannels
                .ObserveOnSafe(_ctx)
                .Subscribe(channels =>
                {
                    // Existing channels are keyed by Id.Value and names by themselves. The ToAdd
                    // names are created here and the ToRemove entries are dropped through
                    // DeleteInternal.
                    var update = _videoChannels.UpdateJoin(channels, i => i.Channel.Id.Value, i => i);

                    //create
                    string s = string.Join(Environment.NewLine, update.ToAdd.Select(i => i));
                    Loggers.LoggerEx.LogDebug1($"{Environment.NewLine}Channels to add:{ update.ToAdd.Count()}{Environment.NewLine}{s}");
                    // Each name is created on its own, with errors logged. A bad name does not
                    // stop the others from being created or the removals from running.
                    update.ToAdd.ForEach(i => CreateVideoChannel(_confManager.ConfigDir, i), e => Loggers.LoggerEx.Log(e));

                    //dispose
                    update.ToRemove.ForEach(DeleteInternal, e => Loggers.LoggerEx.Log(e));

                    Loggers.LoggerEx.LogDebug1("Channels update done");
                }, e => Loggers.LoggerEx.Log(e), disp);

            return disp;
        }

        /// <summary>
        /// Each channel gets the permission value whose Name equals its id. A channel with no
        /// matching entry gets the fixed default value.
        /// </summary>
        public void SetPermissions(StringValueRecord<int>[] p)
        {
            _ctx.Invoke(() =>
            {
                _videoChannels.ForEach(i =>
                {
                    int permIpc = p
                        .FirstOrDefault(c => c.Name == i.Channel.Id.Value)?.Value
                        ?? 33554432;
                    i.Channel.SetPermission(permIpc);
                });
            }, e => Loggers.LoggerEx.Log(e));
        }

        public IObservable<GlobalConfigIpc> GetGlobalConfig()
            => _confManager.ObserveConfig.Take(1).Select(it => new GlobalConfigIpc(it.Current.ConvertIpc()));

        public void SetGlobalConfig(GlobalConfigIpc c)
        { _confManager.SetUseMetricUnits(c.UseMetricUnits); }

        public void SetGlobalStoragePathes(string snapPath, string recPath)
        {
            _storage.SetSnapshotsPath(snapPath);
            _storage.SetRecordingsPath(recPath);
        }

        /// <summary>
        /// Same answer as to an initialize request over IPC: the initialized flag and the channel
        /// list, once the engine has initialized.
        /// </summary>
        public void RequestInitialize()
        {
            ObserveInitialized.Take(1).ObserveOnSafe(_ctx).Subscribe(_ =>
            {
                _server.SendInitialised(true);
                NotifyCollectionChanged();
            }, e => Loggers.LoggerEx.Log(e), _disposables);
        }

        public void SetRecentEventsTypes(EventTypeModels[] eventTypes)
        { _subjRecentEventsTypes.OnNext(eventTypes); }

        public void PingUi()
        { _subjPingUi.OnNext(true); }

        internal void RequestUiPassword()
        { _subjRequestUIPassword.OnNext(Unit.Default); }

        public void SetLocationPermissions(uint p)
        { _confManager.SetLocationPermission(p); }

        public void SetLocationName(string locName)
        {
            _confManager.SetLocationName(locName);
        }

        public void SetUiPassword(uint i)
        {
            _confManager.SetUiPassword(i);
        }

        public void LogOut()
        {
            _ctx.Invoke(() =>
            {
                _licenseManager.RemoveLicense();
            }, e => Loggers.LoggerEx.Log(e));
        }

        /// <summary>
        /// Does nothing if no channel has this id or if the channel does not implement
        /// IServiceVideoChannel.
        /// </summary>
        public void SetChannelCredentials(Id<ICoreChannelConfigModel> id, Credentials cred)
        {
            _ctx.Invoke(() =>
             {
                 (GetVideoChannel(id) as IServiceVideoChannel)?.SetCredentials(cred);
             }, e => Loggers.LoggerEx.Log(e));
        }

        /// <summary>
        /// The only place that builds the UI channel collection from _videoChannels. It must be
        /// called after every change to the list for the UI and subscribers to stay current.
        /// </summary>
        private void NotifyCollectionChanged()
        {
            _notifyTrack.Disposable = null;
            CompositeTrack disp = new CompositeTrack();
            _notifyTrack.Disposable = disp;

            // Every channel is told the current total before anything is published.
            _videoChannels.ForEach(i => i.Channel.ChannelsCount = _videoChannels.Count);
            Core.Interfaces.IVideoChannel[] coreChannels = _videoChannels.Select(i => i.Channel).ToArray();
            _subjCoreChannelChanged.OnNext(coreChannels);

            // With no channels there are no state streams to combine in the info pipeline, so the
            // empty collection is sent to the info server here directly.
            if (_videoChannels.Count == 0)
            {
                _server.SendCollectionChanged(new ChannelUiInf[0]);
                _stateInfoServer.SendCollectionInoChanged(new ChannelStateInf[0]);
                NotifyWebCams();
            }
            else
            {
                // Each entry carries the total count as well, so the UI gets the count together
                // with the channel list.
                ChannelUiInf[] uiChannels = _videoChannels.Select(r => new ChannelUiInf
                {
                    Configured = r.Channel.Configured,
                    ChannelsCount = _videoChannels.Count,
                    Id = r.Channel.Id.ToString(),
                    CreationTime = r.Channel.CreationTime

                }).ToArray();

                string s = string.Join(Environment.NewLine, uiChannels.Select(i => $"{i.Id}  {i.CreationTime.ToLongTimeString()}"));
                Loggers.LoggerEx.LogDebug1($"{Environment.NewLine}Send to UI:{Environment.NewLine}{s}");
                _server.SendCollectionChanged(uiChannels);
                NotifyWebCams();
            }
        }

        private void NotifyWebCams()
        {
            // Only channels with a non-null WebCamAddress are listed. The same array goes to
            // ObserveWebCameras and to the UI server.
            var cams = _videoChannels.Select(v => v.Channel.WebCamAddress).Where(v => v != null).ToArray();
            _subjWebCameras.OnNext(cams);
            string s = string.Join(Environment.NewLine, cams);
            Loggers.LoggerEx.LogDebug1($"Engine. Sending WebCams changes th:{System.Threading.Thread.CurrentThread.ManagedThreadId}  {Environment.NewLine}{s}");
            _server.SendWebCameras(cams);
        }

        /// <summary>
        /// Returns null, and no channel is created, when the name is empty or its config does not
        /// exist or is empty.
        /// </summary>
        private VideoChannel InitialVideoChannel(string dir, string name)
        {
            if (string.IsNullOrEmpty(name) || !ChannelConfigManager.ConfigExistNotEmpty(name))
            {
                Loggers.LoggerEx.Log("No channels");
                return null;
            }

            return CreateNew(dir, name);
        }
        /// <summary>
        /// Loads the channel config first and then rejects an id that is already in _videoChannels
        /// by returning null. Otherwise it creates the channel in a subdirectory named after the id
        /// under dir.
        /// </summary>
        private VideoChannel CreateNew(string dir, string name)
        {
            var chConf = ChannelConfigManager.LoadOnStart(name);
            if (_videoChannels.Any(it => it.Channel.Id.Value == name))
            {
                Loggers.LoggerEx.Log("The channel with the same id: " + name + " already added. Cancelled");
                return null;
            }

            string chDir = Path.Combine(dir, name);
            return VideoChannel.Create(Id<ICoreChannelConfigModel>.NewId(name),
                                                        chDir,
                                                        _confManager.ObserveConfig,
                                                        _obsSessions,
                                                        _notificationService,
                                                        _uiConfMngr,
                                                        _resources,
                                                        _observeUserId,
                                                        chConf.Convert(),
                                                        _ctx);
        }

        /// <summary>
        /// The channel is added to the list at once, but the UI is only notified when the channel
        /// reports IPC readiness. If that takes longer than 5 seconds, Timeout raises an error that
        /// is logged, and this path sends no notification.
        /// </summary>
        private void CreateVideoChannel(string dir, string name)
        {
            VideoChannel ch = CreateNew(dir, name);
            if (ch != null)
            {
                _videoChannels.Add(new VideoChannelIpcState(ch));
                ch.ObserveChannelIpcReady
                    .Take(1)
                    .Timeout(TimeSpan.FromSeconds(5))
                    .Subscribe(_ => NotifyCollectionChanged(), e => Loggers.LoggerEx.Log(e), _disposables);

                return;
            }

            // Reached whenever CreateNew returns null, which includes a duplicate id.
            Loggers.LoggerEx.Log("Could not load the VideoChannel config!");
        }

        /// <summary>
        /// It is called from UI
        /// </summary>
        public void DeleteVideoChannel(string id, bool deleteMedia)
        {
            // Returns without action if no channel has this id.
            Id<ICoreChannelConfigModel> chanId = Id<ICoreChannelConfigModel>.NewId(id);
            var chan = _videoChannels.FirstOrDefault(i => i.Channel.Id == chanId);
            if (chan == null)
                return;

            IDisposable delDisp = null;
            // Deletion starts after the channel answers SetMediaRemoval. Finally disposes this
            // one-shot subscription, and the null check covers a sequence that ends before delDisp
            // is assigned.
            delDisp = chan.Channel
                             .SetMediaRemoval(deleteMedia)
                             .Take(1)
                             .ObserveOnSafe(_ctx)
                             .FinallySafe(() => delDisp?.Dispose(), e => Loggers.LoggerEx.Log(e))
                             .Subscribe(async a =>
                             {
                                 try
                                 {
                                     // The channel is looked up again by id because the list may
                                     // have changed while waiting. If it is already gone, nothing
                                     // more happens.
                                     var videoChannel = _videoChannels.FirstOrDefault(it => it.Channel.Id.Value == id);
                                     if (videoChannel == null)
                                         return;

                                     // The order matters. The channel is first taken off the list
                                     // and the UI is notified. The channel is then prepared, given
                                     // 500 ms, and disposed, and only after that is its config
                                     // removed.
                                     DeleteInternal(videoChannel);
                                     videoChannel.Channel.PrepareToDelete();
                                     await Task.Delay(500);
                                     videoChannel.Dispose(e => Loggers.LoggerEx.Log(e));
                                     _confManager.DeleteChannel(videoChannel.Channel.Id);
                                     Loggers.LoggerEx.Log($"Delete video channel {videoChannel.Channel.Id}");
                                 }
                                 catch (Exception e)
                                 { Loggers.LoggerEx.Log(e); }
                             }, e => Loggers.LoggerEx.Log(e));
        }

        /// <summary>
        /// Returns null when no channel has the id. Callers such as SetChannelCredentials rely on
        /// that.
        /// </summary>
        public Core.Interfaces.IVideoChannel GetVideoChannel(Id<ICoreChannelConfigModel> channelId)
        {
            var res = _videoChannels.FirstOrDefault(it => it.Channel.Id == channelId);
            if (res == null)
            {
                return null;
            }

            return res.Channel;
        }

        /// <summary>
        /// Only writes the new channel config and refreshes the config manager. The channel object
        /// is created when the configured names delivered by _confManager.ObserveChannels include
        /// the new id.
        /// </summary>
        public void CreateNewChannel(CoreChannelConfigModelIpc ipc)
        {
            Loggers.LoggerEx.Log("ADDING NEW CHANNEL  " + Environment.NewLine + ipc.Id);

            // The creation time is taken now in UTC and the histogram is always enabled. The other
            // fields come from the IPC model.
            var chanConf = new Ixnotro.Core.Configs.CoreChannelConfigModel
                                                   (id: ipc.Id,
                                                    name: ipc.Name,
                                                    createTime: System.DateTime.UtcNow,
                                                    cameraTypes: ipc.CameraTypes,
                                                    playback: ipc.Playback.CreatePlaybackModel(),
                                                    analytics: new AnalyticsConfigModel(ipc.Analytics.EnableAnalytics),
                                                    online: ipc.Online,
                                                    permissions: ipc.Permissions,
                                                    noRestart: ipc.NoRestart,
                                                    configured: ipc.Configured,
                                                    histogramDisabled: false);

            Loggers.LoggerEx.Log("chan config manager " + chanConf.Id.Value);
            ChannelConfigManager.Create(chanConf.Id.Value, chanConf);

            _confManager.Refresh();
        }

        /// <summary>
        /// Asks every channel to prepare and then returns an observable that yields true once, when
        /// all channels are ready.
        /// </summary>
        public IObservable<bool> PrepareShutdown()
        {
            _ctx.Invoke(() =>
            {
                _videoChannels.ForEach(i => i.Channel.PrepareToShutdown(), e => Loggers.LoggerEx.Log(e));

            }, e => Loggers.LoggerEx.Log(e));

            // With no channels there is nothing to wait for.
            if (!_videoChannels.Any())
                return Observable.Return(true);

            // CombineLatest emits only after every channel's ready stream has produced a value,
            // and the value itself is not checked. For example, with three channels, true comes
            // after the third channel first reports.
            return _videoChannels.Select(i => i.Channel.ObserveShutdownReady)
                                        .CombineLatest()
                                        .Take(1)
                                        .Select(_ =>
                                        {
                                            Loggers.LoggerEx.Log($"All channels are ready for shutdown. Count:{_videoChannels.Count}");
                                            return true;
                                        }, e => Loggers.LoggerEx.Log(e));
        }

        /// <summary>
        /// The Contains check makes a second delete of the same entry a no-op, so the UI is not
        /// notified twice.
        /// </summary>
        private void DeleteInternal(VideoChannelIpcState toDelete)
        {
            Loggers.LoggerEx.LogDebug1("to delete " + toDelete?.Channel.Id?.Value);


            if (!_videoChannels.Contains(toDelete))
                return;

            _videoChannels.Remove(toDelete);

            NotifyCollectionChanged();
        }

        /// <summary>
        /// Subscriptions are released before the channels are disposed, so no handler runs against
        /// channels that are being torn down.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            _disposables.Dispose(e => Loggers.LoggerEx.Log(e));
            _videoChannels?.ToList().ForEach(it => it.Dispose(e => Loggers.LoggerEx.Log(e)));
            _videoChannels?.Clear();
        }
    }
}
