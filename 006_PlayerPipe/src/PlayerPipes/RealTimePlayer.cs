/*
 * Hosts one player channel: it creates a ServiceHost and a Playback, and builds its processing
 * graph only when the host first reports ready. At that point the snapshot, analytics, histogram,
 * recorder, events, video and settings components are created and joined by Rx subscriptions. Host
 * messages flow in through ServiceHost observables and results go back out through its Send and
 * Return calls. Most host requests are moved onto the scheduler captured from the constructing
 * thread's SynchronizationContext before they are handled. The whole graph lives in one
 * CompositeTrack inside a SerialTrack owned by _disposables, so Dispose tears everything down at
 * once.
 */
using System;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Linq;
using Garlebex.Calibration.ViewModels;
using Ixnotro.Common.Models;
using Ixnotro.Common.Ui.Types;
using Ixnotro.Common.Utils.DevicesManagement;
using Ixnotro.Core.Interfaces;
using Ixnotro.Storage.Configs;
using DravoDor.Config;
using Ixnotro.Common.Types;
using Ixnotro.Core.Configs;
using Ixnotro.Core.Configs.PlayBack;
using Ixnotro.Core.Interfaces.Permissions;
using Ixnotro.Resources;
using BrandContract;
using Loggers;
using Player.Contracts;
using Player.Interfaces;
using Player.Pipe.PlayerPipes.AnalyticsProcessors;
using Player.Pipe.PlayerPipes.EventsProcessor;
using Player.Pipe.PlayerPipes.EventsProcessor.Histograms;
using Player.Pipe.PlayerPipes.RecorderProcessors;
using Player.Pipe.PlayerPipes.SnapshotProcessors;
using Player.Pipe.PlayerPipes.VideoProcessors;
using Player.Playback;
using UtilsCommon;
using UtilsDisposables;
using UtilsIPC;
using Ixnotro.Common.Utils;

namespace Player.Pipe.PlayerPipes;

/// <summary>
/// Created internally with a channel id. ObserveInited signals when the host is ready; the player
/// is released through Dispose.
/// </summary>
public class RealTimePlayer
    : IDisposable
{
    /// <summary>
    /// Root owner of the service host, the playback-started subscription, the serial slot holding
    /// the per-ready graph, and the ready subscription itself.
    /// </summary>
    private readonly CompositeTrack _disposables = new();

    /// <summary>
    /// Must run on a thread that has a SynchronizationContext, because
    /// SynchronizationContextScheduler rejects a null context.
    /// </summary>
    internal RealTimePlayer(string id, ModuleLogger logger, IServiceResources serviceResources)
    {
        LoggerEx.Log(Environment.NewLine + "Current version: " + VersionPlatform.GetVersion().Version);

        Id = id;
        _moduleLogger = logger;

        // Every ObserveOnSafe(_syncCurrent) in the graph posts back to this captured context.
        // Handlers that touch the video processor or the settings manager therefore run on the
        // constructing thread.
        _syncCurrent = new SynchronizationContextScheduler(SynchronizationContext.Current);

        _serviceHost = _disposables.AddNew(new ServiceHost(_syncCurrent, Id));
        var brandId = (int)serviceResources.ResourceDictionary.Get("BrandId", 0);

        _playback = new Playback.Playback(_serviceHost, _syncCurrent);

        // Playback start is reported to the host as SetStarted. This subscription lives for the
        // player's whole lifetime, not per ready event.
        _playback.ObserveStarted.SafeSubscribe(_ => _serviceHost.SetStarted(), e => LoggerEx.Log(e), _disposables);

        // Holds the graph built on the ready signal. Assigning a new value releases the graph it
        // held before.
        var playbackSerial = _disposables.AddNew(new SerialTrack());

        // Take(1) limits the build to the first ready signal. The shared replay lets ObserveInited
        // and the build subscription see that same single event.
        var obsReady = _serviceHost.ObserveReady.Take(1).ReplayShare();
        ObserveInited = obsReady.Select(_ => Unit.Default);

        obsReady.ObserveOnSafe(_syncCurrent)
                    .SafeSubscribe(r =>
                    {
                        // Clears any earlier graph before a new one is built, so two graphs never
                        // coexist.
                        playbackSerial.Disposable = null;
                        try
                        {
                            // disp is placed in the serial slot before anything is added to it.
                            // Whatever gets built is still owned and released even if an exception
                            // aborts the build halfway.
                            var disp = new CompositeTrack();
                            playbackSerial.Disposable = disp;
                            // One event-loop thread is shared by the histogram factory and the
                            // events emitter. It joins disp only after the emitter has been
                            // created.
                            var eventsScheduler = new EventLoopScheduler();
                            // Starts at 0 and is later fed permission values from the host. The
                            // recorder, the settings manager and the settings windows all read
                            // from this subject.
                            var permissionsSubj = new BehaviorSubject<int>(0);
                            // Size-one replay subjects hand their latest value to consumers that
                            // subscribe later, such as the video and settings components.
                            var subjLocationPermissions = new ReplaySubject<LocationPermissionFlags[]>(1);
                            var subjSrcName = new ReplaySubject<string>(1);
                            var obsPlayback = new ReplaySubject<PlaybackConfigModel>(1);
                            _serviceHost.ObserveName.SafeSubscribe(subjSrcName.OnNext, e => LoggerEx.Log(e), disp);
                            var metadataHost = new AnalyticsHost();
                            var recordingHost = new RecordingHost();

                            var presetScheduler = disp.AddNew(new EventLoopScheduler());
                            var snapshotCriteria =
                                disp.AddNew(new SnapshotCollectorCriteria(presetScheduler, _serviceHost.ObsRecentTypes));
                            // If the snapshot processor fails to construct, the error is logged
                            // and the build goes on without stopping.
                            try
                            {
                                _snapshotProcessor =
                                    disp.AddNew(new SnapshotProcessor(Id, presetScheduler, _serviceHost, serviceResources,
                                                                      snapshotCriteria));
                            }
                            catch (Exception ex)
                            {
                                LoggerEx.Log(ex);
                            }

                            // ObserveHistogrammDisabled from the host is passed in here, along
                            // with the channel id.
                            _analyticsProcessor =
                                disp.AddNew(new AnalyticsProcessor(Id, _serviceHost.ObserveHistogrammDisabled));

                            // One shared stream of analytics models feeds the histogram manager,
                            // the metadata host, the events emitter and the video processor.
                            var analyticsModels = _analyticsProcessor.ObserveAnalyticsModel.ReplayShare();
                            // The factory is kept because the exit and shutdown handlers later
                            // call factory.Backup on the manager it creates.
                            var factory = disp.AddNew(new HistogramManagerFactory(Id, eventsScheduler));
                            var histManager = disp.AddNew(factory.Create(analyticsModels, _analyticsProcessor.ObserveActivePreset));

                            // -- METADATA PROCESSOR --
                            metadataHost.AddMetadataSource(_analyticsProcessor.ObserveMetadata);
                            // The metadata host aggregates raw metadata, the reset signal and the
                            // model stream from the analytics processor; the video processor then
                            // consumes its combined output.
                            metadataHost.AddAnalyticsConfiguredSignal(_analyticsProcessor.ObserveAnalyticsReset);
                            metadataHost.AddAnalyticsModelSignal(analyticsModels);

                            var events = _analyticsProcessor.ObserveEvents;

                            // Storage, channel-storage and core-recording configs from the host
                            // are converted to models here. Conversion errors go to the log, and
                            // the results are handed to the recorder.
                            var settingsUpdater = _serviceHost.ObserveSetStorageConfig
                                  .SafeSelect(i => i.Value1.CreateStorageConfigModel(),
                                              e => LoggerEx.Log(e));
                            var channelSettingsUpdater = _serviceHost.ObserveSetChannelStorageConfig
                                  .SafeSelect(i => i.Value1.CreateStorageConfigModel(),
                                              e => LoggerEx.Log(e));
                            var coreSettingsUpdater = _serviceHost.ObserveSetCoreRecordingConfig
                                .SafeSelect(i => i.Value1.CreateCoreRecordingModel(),
                                              e => LoggerEx.Log(e));

                            // -- RECORDING PROCESSOR --
                            _recorderProcessor = disp.AddNew(new RecorderProcessor(_playback.SourceScheduler,
                                                             Id,
                                                             settingsUpdater,
                                                             channelSettingsUpdater,
                                                             coreSettingsUpdater,
                                                             events,
                                                             metadataHost,
                                                             serviceResources,
                                                             _playback.ObservePlayflowDll,
                                                             permissionsSubj,
                                                             _playback.ObserveVideoFps));

                            // Each recorded event is mapped to the result of TakeSnapshot, and the
                            // emitter consumes that mapped stream.
                            var eventsRequested = _recorderProcessor.ObserveRecordedEvents
                                .SafeSelect(e => _snapshotProcessor.TakeSnapshot(e),
                                    e => LoggerEx.Log(e));

                            // The emitter combines histograms, snapshot criteria, requested
                            // snapshots, metadata, the active preset and the models into outgoing
                            // events. It runs on the shared event loop.
                            _eventsEmitter =
                                disp.AddNew(new EventsEmitter(Id, eventsScheduler, histManager, snapshotCriteria, eventsRequested,
                                                                               _analyticsProcessor.ObserveMetadata, _analyticsProcessor.ObserveActivePreset,
                                                                               analyticsModels));
                            disp.Add(eventsScheduler);

                            // Every event batch the emitter produces goes to the host unchanged.
                            _eventsEmitter.ObserveEvents
                                .SafeSubscribe(ev =>
                                               {
                                                   _serviceHost.SendSetEvents(ev);
                                               }, e => Logger.Log(e), disp);

                            recordingHost.AddStateSource(_recorderProcessor.ObserveRecordingState);

                            // evSource receives the owner window handle taken from SetVideoContext
                            // messages, and mainWindowSet receives the host's main-window flag.
                            // The settings manager reads evSource, and mainWindowSet gates the
                            // initial configure request.
                            var evSource = new ReplaySubject<long>(1);
                            var mainWindowSet = new ReplaySubject<bool>(1);
                            var settingsProc = disp.AddNew(new SettingsManager(Id, serviceResources, _analyticsProcessor,
                                                                               _snapshotProcessor,
                                                                               _serviceHost, evSource,
                                                                               _playback.ObserveOriginResolution,
                                                                               _playback.ObserveLastRowSource,
                                                                               permissionsSubj,
                                                                               _serviceHost.ObserveSetUserId,
                                                                               _serviceHost.ObserveUseMetric,
                                                                               subjSrcName,
                                                                               obsPlayback));               

                            // One UI config message sets the locale in two places: the shared
                            // ResourceManager and the brand resources.
                            _serviceHost.ObserveUiConfig
                                .SafeSubscribe(cfg => {
                                    var model = cfg.ConvertIpc();
                                    ResourceManager.SetLocale(model.Locale);
                                    ResourceLoader.LoadResources().Brand.SetLocale(model.Locale);
                                }, e => LoggerEx.Log(e), disp);


                            _analyticsProcessor.ObserveHeatmap.SafeSubscribe(_serviceHost.SendSetHeatmap, e => LoggerEx.Log(e), disp);
                            _analyticsProcessor.ObserveAnalyticsReset.SafeSubscribe(_ => { }, e => LoggerEx.Log(e), disp);

                            // The analytics models and the UI config are observed on the context
                            // that is current while this callback runs, which is the captured one.
                            _videoProcessor = disp.AddNew(new VideoProcessor(Id, msg => LoggerEx.LogFrame(msg), subjSrcName,
                                metadataHost.ObserveMetadata, analyticsModels.ObserveOn(SynchronizationContext.Current),
                                _serviceHost.ObserveIsOnline, _serviceHost.ObserveUiConfig.ObserveOn(SynchronizationContext.Current),
                                recordingHost, subjLocationPermissions, _serviceHost.ObserveSetUserId, serviceResources));

                            // Wires the video processor's UI commands. The returned CompositeTrack
                            // is owned by disp.
                            disp.Add(SubscribeVideoProcessor(_videoProcessor, settingsProc, permissionsSubj));

                            // A reset request from the histogram manager clears the histograms
                            // inside the analytics processor.
                            histManager.ObserveRequestResetHistograms
                                .SafeSubscribe(i =>
                                {
                                    LoggerEx.LogDebug("RESET HISTOGRAMS");
                                    _analyticsProcessor.ResetHistograms();
                                }, e => LoggerEx.Log(e), disp);

                            histManager.ObserveHistogram
                                .SafeSubscribe(i => _serviceHost.SendSetHistogram(i), e => LoggerEx.Log(e), disp);

                            // Recording state is marshalled to the captured thread before it is
                            // sent. New-recording and recording-done notices are forwarded on
                            // whatever thread they arrive.
                            _recorderProcessor.ObserveRecordingState
                                .ObserveOnSafe(_syncCurrent)
                                .SafeSubscribe(it => _serviceHost.SendRecordingState(it), e => Logger.Log(e), disp);
                            _recorderProcessor.ObserveNewRecording
                                .SafeSubscribe(it => _serviceHost.SendNewRecording(it), e => Logger.Log(e), disp);
                            _recorderProcessor.ObserveRecordingDone
                                .SafeSubscribe(it => _serviceHost.SendRecordingDone(it), e => Logger.Log(e), disp);

                            _serviceHost.ObserveSetMainWindow
                                .ObserveOnSafe(_syncCurrent)
                                .SafeSubscribe(mainWindowSet.OnNext, e => LoggerEx.Log(e), disp);

                            _serviceHost.ObserveSetVideoContext
                                .Select(i => i.Hwnd)
                                .ObserveOnSafe(_syncCurrent)
                                .DoSafe(i => LoggerEx.LogDebug($"Set owner hwnd: {i}"), e => LoggerEx.Log(e))
                                .SafeSubscribe(evSource.OnNext, e => LoggerEx.Log(e), disp);

                            // The two request/return pairs work in two phases. A Request message
                            // asks the settings manager to fetch a model. A Return message reads
                            // what it currently holds and sends that model only when it is
                            // non-null.
                            _serviceHost.ObserveReturnAnalyticsModel
                                .ObserveOnSafe(_syncCurrent)
                                .SafeSubscribe(it =>
                                               {
                                                   LoggerEx.Log("Get Analytics model from the module");
                                                   var model = settingsProc.GetAnalyticsModel();
                                                   if (model != null)
                                                   {
                                                       LoggerEx.Log("Sending Analytics model to the service");
                                                       _serviceHost.ReturnAnalyticsModel(model);
                                                   }
                                               }, e => LoggerEx.Log(e), disp);

                            _serviceHost.ObserveRequestAnalyticsModel
                                .ObserveOnSafe(_syncCurrent)
                                .SafeSubscribe(it => settingsProc.RequestAnalyticsModel(), e => LoggerEx.Log(e), disp);

                            _serviceHost.ObserveReturnPresetModel
                                .ObserveOnSafe(_syncCurrent)
                                .SafeSubscribe(it =>
                                               {
                                                   LoggerEx.Log("Get Preset model");
                                                   var model = settingsProc.GetPresetModel();
                                                   if (model != null)
                                                   {
                                                       _serviceHost.ReturnPresetModel(model);
                                                   }
                                               }, e => LoggerEx.Log(e), disp);

                            _serviceHost.ObserveRequestPresetModel
                                .ObserveOnSafe(_syncCurrent)
                                .SafeSubscribe(it => settingsProc.RequestPresetModel(), e => LoggerEx.Log(e), disp);

                            // -- SAVE STATE PROPERTIES --
                            _playback.ObserveExit.SafeSubscribe(async b =>
                            {
                                LoggerEx.Log("Exit");

                                factory.Backup(histManager);
                                LoggerEx.LogDebug("Player Backup done!");
                                _serviceHost.SendRestart();
                                await Task.Delay(TimeSpan.FromSeconds(2));
                                Process.GetCurrentProcess().Kill();
                            }, e => LoggerEx.Log(e), disp);

                            // Shutdown backs up histograms too, but only reports readiness to the
                            // host; it does not end the process itself.
                            _serviceHost.ObserveShutDown.SafeSubscribe(async b =>
                            {
                                LoggerEx.LogDebug("Shutdown");

                                factory.Backup(histManager);
                                LoggerEx.LogDebug("Player Backup done! sending shutdown ready");
                                _serviceHost.SendShutdownReady();
                            }, e => LoggerEx.Log(e), disp);

                            // Deletes the analytics data for the channel, then the logs stored
                            // under the id captured at construction.
                            _serviceHost.ObserveDeleteChannel
                                .SafeSubscribe(_ =>
                                               {
                                                   {
                                                       LoggerEx.Log("Delete vaconf");
                                                       _analyticsProcessor.DeleteChannel();

                                                       LoggerEx.Log("Exit with delete");
                                                       _moduleLogger.DeleteLogs(id);
                                                   }
                                               }, e => LoggerEx.Log(e), disp);

                            // -- SETTINGS --
                            _serviceHost.ObserveSetAnalyticsEnabled
                                .ObserveOnSafe(_syncCurrent)
                                .SafeSubscribe(i => _videoProcessor.ShowMetadata(i), e => LoggerEx.Log(e), disp);

                            // Channel settings requests are handled by the settings manager on the
                            // captured thread.
                            _serviceHost.ObserveRequestChannelSettings.ObserveOnSafe(_syncCurrent)
                                .SafeSubscribe(settingsProc.RequestChannelSettings, e => LoggerEx.Log(e), disp);

                            // Replays the latest configured flag, so the gate below sees a value
                            // even if it arrived earlier.
                            var cfgSource = new ReplaySubject<bool>(1);
                            _serviceHost.ObserveConfigured.ObserveOnSafe(_syncCurrent).SafeSubscribe(cfgSource.OnNext, e => LoggerEx.Log(e), disp);

                            // Waits for a configured flag and a true main-window flag, takes the
                            // first such pair, then waits for one playback frame and emits the
                            // flag. Only false passes the filter. With configured=false and the
                            // window set, the first frame triggers RequestInitialConfigure. With
                            // configured=true nothing happens, and later flag changes are ignored
                            // because of Take(1).
                            var obsCanInit = cfgSource
                                    .DoSafe(i => LoggerEx.LogDebug($"channel configured: {i}"), e => LoggerEx.Log(e))
                                    .CombineLatest(mainWindowSet
                                    .Where(i => i)
                                    .DoSafe(i => LoggerEx.LogDebug($"hwnd: {i}"), e => LoggerEx.Log(e)), (configured, wndOn) => new { configured, wndOn })
                                    .Take(1)
                                    .Select(i => _playback.ObserveOnFrame.Take(1).Select(b => i.configured))
                                    .Switch()
                                    .ObserveOn(SynchronizationContext.Current)
                                    .Where(i => !i);

                            obsCanInit.SafeSubscribe(b =>
                                {
                                    settingsProc.RequestInitialConfigure();

                                }, e => LoggerEx.Log(e), disp);

                            // Each snapshot request waits for the first Normal state that
                            // ObserveVideoState delivers afterwards. Switch drops a still-pending
                            // wait when a newer request arrives, so overlapping requests collapse
                            // into one snapshot.
                            var obsNormalState = _playback.ObserveVideoState;
                            var obsRq = _serviceHost.ObserveRequestSnapshot.SafeSelect(b => obsNormalState.Where(i => i.State == EVideoState.Normal).Take(1), e => LoggerEx.Log(e))
                                .Switch().ObserveOnSafe(_syncCurrent);

                            obsRq.SafeSubscribe(it =>
                                            {
                                                LoggerEx.LogDebug("Snapshot requested from UI");
                                                _snapshotProcessor.RequestSnapshot();
                                            }, e => LoggerEx.Log(e), disp);

                            // The track map is sent only when the host asks for it; a reset
                            // request clears it in the analytics processor.
                            _serviceHost.ObserveRequestTracMap.ObserveOnSafe(_syncCurrent)
                                .SafeSubscribe(it =>
                                {
                                    SendTracMap();
                                }, e => LoggerEx.Log(e), disp);

                            _serviceHost.ObserveResetTrackMap.ObserveOnSafe(_syncCurrent)
                                .SafeSubscribe(it => _analyticsProcessor.ResetTrackMap(), e => LoggerEx.Log(e), disp);

                            _serviceHost.ObserveStop.ObserveOnSafe(_syncCurrent).SafeSubscribe(it =>
                                                                                               {
                                                                                               }, e => LoggerEx.Log(e), disp);

                            // SetVideoContext has two subscribers. The one above forwards only the
                            // window handle to evSource, while this one hands the whole context to
                            // the video processor.
                            _serviceHost.ObserveSetVideoContext.ObserveOnSafe(_syncCurrent).SafeSubscribe(_videoProcessor.SetContext, e => LoggerEx.Log(e), disp);

                            _serviceHost.ObserveSetPermission.ObserveOnSafe(_syncCurrent).SafeSubscribe(permissionsSubj.OnNext, e => LoggerEx.Log(e), disp);

                            // Frame processors are registered only after all four exist, so
                            // playback never delivers frames to a partly built set.
                            _playback.AddFrameProсessors(_snapshotProcessor, _videoProcessor, _analyticsProcessor, _recorderProcessor);

                            // Holds at most one pending source-change check; assigning a new one
                            // releases the previous check.
                            var sourceDisp = disp.AddNew(new SerialTrack());

                            // This pipeline is not subscribed until the CombineLatest below. Its
                            // DoSafe side effects run once per subscriber, and there is exactly
                            // one subscriber.
                            var obsResolution = _serviceHost.ObserveSetPlaybackConfig.ObserveOnSafe(_syncCurrent)
                                                            .DoSafe(pb =>
                                                                    {
                                                                        LoggerEx.LogDebug(
                                                                                          $"{Environment.NewLine}ObserveSetPlaybackConfig {pb?.Value1}");
                                                                        var playbackSetCfgModel = pb.Value1.CreatePlaybackModel();
                                                                        // Every playback config is published to obsPlayback
                                                                        // for the settings manager before any webcam
                                                                        // handling happens.
                                                                        obsPlayback.OnNext(playbackSetCfgModel);
                                                                        var webCamModel = playbackSetCfgModel as WebCamPlaybackConfigModel;
                                                                        // For a webcam with no chosen resolution, the device
                                                                        // is queried. When it offers more than one
                                                                        // resolution, the first one is picked if
                                                                        // ReducedResolution is the default value, otherwise
                                                                        // the one nearest in height to that size. The choice
                                                                        // is then sent back to the host as a new playback
                                                                        // model. Single-resolution cameras are left
                                                                        // unchanged, and any failure is logged.
                                                                        if (webCamModel != null && webCamModel.SelectedResolution == null)
                                                                        {
                                                                            try
                                                                            {
                                                                                var webCam = new WebCamManager().GetWebcam(webCamModel.Address);
                                                                                if (webCam.AvailableResolutions.Length > 1)
                                                                                {
                                                                                    var size = ResolutionNameUtil.GetSize(playbackSetCfgModel.ReducedResolution);
                                                                                    var webCamResolution = playbackSetCfgModel.ReducedResolution == default(Resolutions)
                                                                                        ? webCam.AvailableResolutions.First()
                                                                                        : Ixnotro.Common.Utils.DevicesManagement.Resolution.NearestToHeight(webCam.AvailableResolutions, size);
                                                                                    _serviceHost.ChangePlaybackModel(new WebCamPlaybackConfigIpc(webCamModel.Address, webCamModel.IsHardWare,
                                                                                                                                                 webCamResolution.Width, webCamResolution.Height));
                                                                                }
                                                                            }
                                                                            catch (Exception ex)
                                                                            {
                                                                                LoggerEx.Log(ex);
                                                                            }
                                                                        }
                                                                    }, e => LoggerEx.Log(e));

                            // Turns the permission bitmask into an array of flags, testing each
                            // bit on its own and always in the same order. A mask with the
                            // Latitude and City bits gives [Latitude, City]; zero gives an empty
                            // array, which is still published.
                            _serviceHost.ObserveLocationPermission.ObserveOnSafe(_syncCurrent)
                                .SafeSubscribe(i =>
                                               {
                                                   var locationPermissionList = new List<LocationPermissionFlags>();
                                                   if ((i & (uint)LocationPermissionFlags.Latitude) > 0)
                                                   {
                                                       locationPermissionList.Add(LocationPermissionFlags.Latitude);
                                                   }
                                                   if ((i & ( uint )LocationPermissionFlags.Longitude) > 0)
                                                   {
                                                       locationPermissionList.Add(LocationPermissionFlags.Longitude);
                                                   }
                                                   if ((i & ( uint )LocationPermissionFlags.District ) > 0)
                                                   {
                                                       locationPermissionList.Add(LocationPermissionFlags.District);
                                                   }
                                                   if ((i & ( uint )LocationPermissionFlags.City) > 0)
                                                   {
                                                       locationPermissionList.Add(LocationPermissionFlags.City);
                                                   }
                                                   if ((i & (uint)LocationPermissionFlags.Street) > 0)
                                                   {
                                                       locationPermissionList.Add(LocationPermissionFlags.Street);
                                                   }
                                                   if ((i & (uint)LocationPermissionFlags.BuildingNumber) > 0)
                                                   {
                                                       locationPermissionList.Add(LocationPermissionFlags.BuildingNumber);
                                                   }

                                                   subjLocationPermissions.OnNext(locationPermissionList.ToArray());
                                               }, e => LoggerEx.Log(e), disp);

                            // Pairs each playback config with the latest active preset. The
                            // selector's index c leaves currWeb null for the first pair and builds
                            // it from Value2 for later ones.
                            obsResolution.CombineLatest(_analyticsProcessor.ObserveActivePreset, (res, preset) => new { host = res, preset })
                                .SafeSelect((i, c) =>
                                        {
                                            LoggerEx.LogDebug($"config ipc frames to skip: {i.host.Value1.FramesToSkip}");
                                            var playbackCfgModel = i.host.Value1.CreatePlaybackModel();
                                            var playbackCfgModelWeb = c == 0 ? null : i.host.Value2.CreatePlaybackModel();
                                            return new { curr = playbackCfgModel, currWeb = playbackCfgModelWeb, preset = i.preset };
                                        }, e => LoggerEx.Log(e))
                                .ObserveOnSafe(_syncCurrent)
                                .SafeSubscribe(it =>
                                               {
                                                   // A new config first cancels any source check still
                                                   // pending from the previous one.
                                                   sourceDisp.Disposable = null;
                                                   var framestoskip = it.curr.FramesToSkip;
                                                   var disabled = it.curr.Disabled;

                                                   // The disabled state always reaches playback. A
                                                   // disabled source stops here and sets no new source
                                                   // parameters.
                                                   _playback.SetDisabled(disabled);
                                                   if (disabled)
                                                   {
                                                       return;
                                                   }

                                                   // CheckChanges compares the new model with the last
                                                   // marked source, and only its first result is
                                                   // applied.
                                                   sourceDisp.Disposable = PlaybackChangesUtil.CheckChanges(it.curr, _playback.LastMarkedSource).Take(1).Subscribe(i =>
                                                                                                                {
                                                                                                                    var markedUri = i.MarkedUri;
                                                                                                                    var markedActualUri = i.Uri;
                                                                                                                    var isHardware = i.IsHardware;

                                                                                                                    Resolutions resolution;
                                                                                                                    ResolutionModel resolutionparam = null;
                                                                                                                    // A web check result that carries a selected
                                                                                                                    // resolution passes that resolution model together
                                                                                                                    // with the default enum. Any other result derives
                                                                                                                    // the enum from the reported resolution name and the
                                                                                                                    // preset type.
                                                                                                                    if (i is PlaybackChangesUtil.WebCheckResult res && res.SelectedResolution != null)
                                                                                                                    {
                                                                                                                        resolutionparam = res.SelectedResolution;
                                                                                                                        resolution = default(Resolutions);
                                                                                                                    }
                                                                                                                    else
                                                                                                                    {
                                                                                                                        resolution = Ixnotro.Common.Utils.ResolutionNameUtil.GetResolution(i.Resolution, it.preset.PresetType);
                                                                                                                    }
                                                                                                                    _playback.SetSourceParams(disabled, i.RequestAuthorization, framestoskip, markedActualUri, markedUri, isHardware,
                                                                                                                                              i.NoSignalTimeout, resolution, resolutionparam);
                                                                                                                }, e => LoggerEx.Log(e));
                                               }, e => LoggerEx.Log(e), disp);

                            _playback.ObserveVideoState.ObserveOnSafe(_syncCurrent)
                                     .SafeSubscribe(it => _videoProcessor.ShowStateNotification(it), e => LoggerEx.Log(e), disp);

                            // Sent last, once every handler above is subscribed.
                            _serviceHost.SendRequestInit(true);
                        }
                        catch (Exception e)
                        {
                            LoggerEx.Log(e);
                        }
                    }, e => LoggerEx.Log(e), _disposables);
    }
         
    /// <summary>
    /// Channel id given at construction, used by the processors and for log deletion.
    /// </summary>
    protected string Id { get; }

    private ServiceHost _serviceHost;

    private IScheduler _syncCurrent;

    /// <summary>
    /// Processor fields are assigned inside the ready callback and stay unset until the host first
    /// reports ready.
    /// </summary>
    private SnapshotProcessor _snapshotProcessor;
    private VideoProcessor _videoProcessor;
    private IRecordingProcessor _recorderProcessor;
    private AnalyticsProcessor _analyticsProcessor;
    private ModuleLogger _moduleLogger;
    private Playback.Playback _playback;
    private EventsEmitter _eventsEmitter;

    /// <summary>
    /// Emits a single Unit when the host first becomes ready, replayed to late subscribers.
    /// </summary>
    internal IObservable<Unit> ObserveInited { get; }

    /// <summary>
    /// Routes the video view's commands: drop, double-click, remove and archive become host
    /// requests, and the other commands open settings windows. The recording and events windows
    /// receive the permissions stream. The caller owns the returned subscriptions.
    /// </summary>
    private IDisposable SubscribeVideoProcessor(VideoProcessor videoProcessor, SettingsManager settingsProc, IObservable<int> obsPermissions)
    {
        var disp = new CompositeTrack();
        videoProcessor.ObserveDrop.SafeSubscribe(_serviceHost.SendDropRequest, e => LoggerEx.Log(e), disp);
        videoProcessor.ObserveDoubleClick.SafeSubscribe(_ => _serviceHost.SendDoubleClickRequest(true), e => LoggerEx.Log(e), disp);
        videoProcessor.ObserveInfo.SafeSubscribe(_ => settingsProc.OpenChannelInfoSettings(), e => LoggerEx.Log(e), disp);
        videoProcessor.ObserveRemove.SafeSubscribe(_ => _serviceHost.SendRemoveRequest(true), e => LoggerEx.Log(e), disp);
        videoProcessor.ShowArchive.SafeSubscribe(id => _serviceHost.SendVideoArchiveRequest(id), e => LoggerEx.Log(e), disp);

        videoProcessor.ObserveRecordingSettings.SafeSubscribe(_ => settingsProc.OpenRecordingSettings(obsPermissions), e => LoggerEx.Log(e), disp);
        videoProcessor.ObserveEventsSettings.SafeSubscribe(_ => settingsProc.OpenEventsSettings(obsPermissions), e => LoggerEx.Log(e), disp);
        videoProcessor.ObserveCalibrate.SafeSubscribe(_ => settingsProc.OpenCalibrationSettings(ECalibrationPage.Rules), e => LoggerEx.Log(e), disp);
        videoProcessor.ObserveHeatmap.SafeSubscribe(_ => settingsProc.OpenHeatmapSettings(), e => LoggerEx.Log(e), disp);
        videoProcessor.ObserveAnalyticsProfiles.SafeSubscribe(_ => settingsProc.OpenAnalyticsProfilesSettings(), e => LoggerEx.Log(e), disp);

        return disp;
    }

    /// <summary>
    /// Fetches the track map bitmap and returns quietly when there is none. Otherwise it encodes
    /// the bitmap as JPEG and sends it to the host. Every error is logged and nothing is thrown
    /// back into the subscription.
    /// </summary>
    private void SendTracMap()
    {
        try
        {
            BitmapSource bmp = _analyticsProcessor.GetTrackMap();
            if (bmp == null)
            {
                return;
            }
            var jpgBuffer = SendSnapshotHelper.CreateJpegBuffer(bmp);
            _serviceHost.SendSetTrackMap(new SnapshotInfo() { Bytes = jpgBuffer });
        }
        catch (Exception e)
        {
            LoggerEx.Log(e);
        }
    }

    #region IDisposable Support

    /// <summary>
    /// Releasing _disposables also releases the serial slot, and with it the whole graph built on
    /// the ready signal.
    /// </summary>
    public void Dispose()
    {
        LoggerEx.Log("PLAYER DISPOSE");
        _disposables.Dispose();
    }

    #endregion
}
