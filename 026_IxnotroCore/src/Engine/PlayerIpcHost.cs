/*
 * Bridges a player process and the core engine over IPC by wrapping one ChannelServiceIPCServer
 * created from the given scheduler and id. Inbound player messages come out as IObservable
 * properties, and outbound calls are thin Send methods that forward to the server. The constructor
 * builds every inbound stream except ObserveReady once, from the server's raw streams, so the
 * server has to exist before any of them are read. Dispose tears down the composite and then the
 * server, and only on the explicit disposing path.
 */
using Ixnotro.Backup;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using UtilsDisposables;
using UtilsIPC;
using Ixnotro.Player.IPC;
using Ixnotro.Common.Types;
using Ixnotro.Common.Models;
using Ixnotro.Core.Interfaces;
using UtilsCommon;
using Player.Contracts;
using Loggers;

namespace Ixnotro.Core.Engine
{
    class PlayerIpcHost : DisposableBase, IChannelStateHost
    {
        //from player
        readonly Ixnotro.Player.IPC.ChannelServiceIPCServer _ipcHost;
        /// <summary>
        /// This property has an expression body, so every read calls ReplayShare again and builds a
        /// new pipeline over the server's ready stream. The other streams are built once in the
        /// constructor. Cache the value if callers need a single shared instance.
        /// </summary>
        public IObservable<bool> ObserveReady => _ipcHost.ObserveReady.ReplayShare();
        /// <summary>
        /// Each get-only stream property is assigned exactly once in the constructor and never
        /// reassigned, so subscribers can keep the reference they read.
        /// </summary>
        public IObservable<ChannelRecordingModel> ObserveRecordModel { get; }
        public IObservable<ChannelStorageModel> ObserveStorageModel { get; }
        public IObservable<ChannelInfoModel> ObserveInfoModel { get; }
        public IObservable<PlaybackConfigModelIpc> ObserveChangePlayback { get; }
        public IObservable<bool> ObserveRequestInit { get; }
        public IObservable<VideoStateModel> ObserveChannelState { get; }
        public IObservable<bool> ObserveSetStarted { get; }
        public IObservable<bool> ObserveUserConfigured { get; }
        public IObservable<bool> ObserveDoubleClickRequest { get; }
        public IObservable<bool> ObserveRemoveRequest { get; }
        public IObservable<RecordingStatusModel> ObserveRecordingState { get; }
        public IObservable<string> ObserveNewRecording { get; }
        public IObservable<string> ObserveRecordingDone { get; }
        public IObservable<string> ObserveDropRequest { get; }
        public IObservable<EventModelsCollection> ObserveSetEvents { get; }
        public IObservable<HeatMapModel> ObserveSetHeatmap { get; }
        public IObservable<AnalyticsModel> ObserveSetAnalyticsModel { get; }
        public IObservable<ResetModel> ObserveSetAnalyticsReset { get; }
        public IObservable<AnalyticsInfoModel> ObserveSetPresetModel { get; }
        public IObservable<Guid> ObserveVideoArchiveRequest { get; }
        public IObservable<HistogramModelData[]> ObserveSetHistogram { get; }
        public IObservable<SnapshotInfo> ObserveSetSnapshot { get; }
        public IObservable<SnapshotInfo> ObserveSetTrackMap { get; }
        public IObservable<IPCValueWrapper<Uri, Uri>> ObserveHostAddress { get; }
        public IObservable<Unit> ObserveRestart { get; }
        public IObservable<Unit> ObserveShutdownReady { get; }
        readonly CompositeTrack _disposables = new CompositeTrack();

        /// <summary>
        /// ctx and id go straight to the server constructor. Nothing here validates them or uses
        /// them again.
        /// </summary>
        public PlayerIpcHost(IScheduler ctx, string id)
        {
            // Creating the server must come first, because every later assignment reads a stream
            // from _ipcHost. Moving this line below them would throw NullReferenceException during
            // construction.
            _ipcHost = new ChannelServiceIPCServer(ctx, id);
            // Restart and ShutdownReady map each message to Unit.Default, so subscribers learn
            // only that the message arrived, not its content. Restart is the one mapped stream
            // that is not passed through ReplayShare.
            ObserveRestart =
                _ipcHost.ObservePPRestart
                .Select(i => Unit.Default,
                    e => e.Log());
            //from player
            ObserveRecordModel =
                _ipcHost.ObservePPRecordModel
                .Select(i => i.Value1,
                    e => e.Log())
                .ReplayShare();

            ObserveStorageModel =
                _ipcHost.ObservePPStorageModel
                .Select(i => i.Value1,
                    e => e.Log())
                .ReplayShare();

            ObserveInfoModel =
                _ipcHost.ObservePPInfoModel
                .Select(i => i.Value1,
                    e => e.Log())
                .ReplayShare();

            ObserveChangePlayback =
                _ipcHost.ObservePPChangePlaybackModel
                .Select(i => i.Value1,
                    e => e.Log())
                .ReplayShare();

            ObserveRequestInit =
                _ipcHost.ObservePPRequestInit
                .Select(i => i.Value1,
                    e => e.Log())
                .ReplayShare();

            ObserveChannelState =
                _ipcHost.ObservePPChannelState
                .Select(i => i.Value1,
                    e => e.Log())
                .ReplayShare();

            ObserveSetStarted =
                _ipcHost.ObservePPSetStarted
                .Select(i => i.Value1,
                    e => e.Log())
                .ReplayShare();

            ObserveUserConfigured =
                _ipcHost.ObservePPUserConfigured
                .Select(i => i.Value1,
                    e => e.Log())
                .ReplayShare();

            ObserveDoubleClickRequest =
                _ipcHost.ObservePPDoubleClickRequest
                .Select(i => i.Value1,
                    e => e.Log())
                .ReplayShare();

            ObserveRemoveRequest =
                _ipcHost.ObservePPRemoveRequest
                .Select(i => i.Value1,
                    e => e.Log())
                .ReplayShare();

            ObserveRecordingState =
                _ipcHost.ObservePPRecordingState
                .Select(i => i.Value1,
                    e => e.Log())
                .ReplayShare();

            ObserveNewRecording =
                _ipcHost.ObservePPNewRecording
                .Select(i => i.Value1,
                    e => e.Log())
                .ReplayShare();

            ObserveRecordingDone =
                _ipcHost.ObservePPRecordingDone
                .Select(i => i.Value1,
                    e => e.Log())
                .ReplayShare();

            ObserveDropRequest =
                _ipcHost.ObservePPDropRequest
                .Select(i => i.Value1,
                    e => e.Log())
                .ReplayShare();

            ObserveSetEvents =
                _ipcHost.ObservePPSetEvents
                .Select(i => i.Value1,
                    e => e.Log())
                .ReplayShare();

            ObserveSetHeatmap =
                _ipcHost.ObservePPSetHeatmap
                .Select(i => i.Value1,
                    e => e.Log())
                .ReplayShare();

            ObserveSetAnalyticsModel =
                _ipcHost.ObservePPSetAnalyticsModel
                .Select(i => i.Value1,
                    e => e.Log())
                .ReplayShare();

            ObserveSetAnalyticsReset =
                _ipcHost.ObservePPSetAnalyticsReset
                .Select(i => i.Value1,
                    e => e.Log())
                .ReplayShare();

            ObserveSetPresetModel =
                _ipcHost.ObservePPSetPresetModel
                .Select(i => i.Value1,
                    e => e.Log())
                .ReplayShare();

            ObserveVideoArchiveRequest =
                _ipcHost.ObservePPVideoArchiveRequest
                .Select(i => i.Value1,
                    e => e.Log())
                .ReplayShare();

            ObserveSetHistogram =
                _ipcHost.ObservePPSetHistogram
                .Select(i => i.Value1,
                    e => e.Log())
                .ReplayShare();

            ObserveSetSnapshot =
                _ipcHost.ObservePPSetSnapshot
                .Select(i => i.Value1,
                    e => e.Log())
                .ReplayShare();

            ObserveSetTrackMap =
                _ipcHost.ObservePPSetTrackMap
                .Select(i => i.Value1,
                    e => e.Log())
                .ReplayShare();

            // The host address stream keeps the whole IPCValueWrapper<Uri, Uri>, so subscribers
            // get both Uri values. No Select or Log delegate is attached, unlike the streams
            // above.
            ObserveHostAddress = 
                _ipcHost.ObservePPHostAddress.ReplayShare();

            // The payload is discarded here the same way as for Restart. Unlike Restart, this
            // stream is passed through ReplayShare.
            ObserveShutdownReady =
                _ipcHost.ObservePPShutdownReady
                .Select(i => Unit.Default,
                    e => e.Log())
                .ReplayShare();

        }

        //for player side
        public void SendUiConfig(UiConfigIpc cfg)
        {
            // Every void Send method forwards its argument unchanged to the matching SendPP call
            // on the server. None of them check readiness or disposal, so timing relative to
            // ObserveReady is up to the caller.
            _ipcHost.SendPPSetUiConfig(cfg);
        }

        public void SendMainWindow(bool ison)
        {
            _ipcHost.SendPPSetMainWindow(ison);
        }

        public void SendConfigured(bool configured)
        {
            _ipcHost.SendPPSetConfigured(configured);
        }

        public void SendLocationPermissiond(uint permissions)
        {
            _ipcHost.SendPPSetLocationPermission(permissions);
        }

        public void SendUseMetrics(bool useMetric)
        {
            _ipcHost.SendPPSetUseMetric(useMetric);
        }

        public void SendSetHistogrammDisabled(bool disabled)
        {
            _ipcHost.SendPPSetHistogrammDisabled(disabled);
        }

        public void SendSetIsOnline(bool isOnline)
        {
            _ipcHost.SendPPSetIsOnline(isOnline);
        }

        public void SendSetName(string name)
        {
            _ipcHost.SendPPSetName(name);
        }

        /// <summary>
        /// The current and previous playback configs are passed together in one call. Keep the
        /// argument order as curr then prev, since both have the same type and the compiler cannot
        /// catch a swap.
        /// </summary>
        public void SendSetPlaybackConfig(PlaybackConfigModelIpc curr, PlaybackConfigModelIpc prev)
        {
            _ipcHost.SendPPSetPlaybackConfig(curr, prev);
        }

        public void SendChannelStorageConfig(ChannelStorageConfigIpc curr)
        {
            _ipcHost.SendPPChannelStorageConfig(curr);
        }

        public void SendStorageConfig(StorageConfigIpc curr)
        {
            _ipcHost.SendPPStorageConfig(curr);
        }

        public void SendSetCoreRecordingConfig(CoreRecordingConfigIpc curr)
        {
            _ipcHost.SendPPCoreRecordingConfig(curr);
        }

        public void SendPrepateToShutdown(bool b)
        {
            _ipcHost.SendPPServerShutdown(true);
        }

        public void SendDeleteChannel(bool b)
        {
            _ipcHost.SendPPDeleteChannel(b);
        }

        public void SendRequestChannelSettings(ChannelSettingsModel channelSettingsModel)
        {
            _ipcHost.SendPPRequestChannelSettings(channelSettingsModel);
        }

        public void SendRequestSnapshot(bool b)
        {
            _ipcHost.SendPPRequestSnapshot(b);
        }

        public void SendRequestTracMap(bool b)
        {
            _ipcHost.SendPPRequestTracMap(b);
        }

        public void SendResetTrackMap(bool b)
        {
            _ipcHost.SendPPResetTrackMap(b);
        }

        public void SendRequestAnalyticsModel(bool b)
        {
            _ipcHost.SendPPRequestAnalyticsModel(b);
        }

        /// <summary>
        /// This method returns the observable produced by the server call instead of returning
        /// void, and so does SendReturnPresetModel. Nothing here subscribes to that observable, so
        /// the caller must subscribe to it to see any AnalyticsModel values.
        /// </summary>
        public IObservable<AnalyticsModel> SendReturnAnalyticsModel(bool b)
        {
            return _ipcHost.SendPPReturnAnalyticsModel(b);
        }

        /// <summary>
        /// This works like SendReturnAnalyticsModel but yields AnalyticsInfoModel values. It is
        /// separate from ObserveSetPresetModel, which stays built from the server's own inbound
        /// stream.
        /// </summary>
        public IObservable<AnalyticsInfoModel> SendReturnPresetModel(bool b)
        {
            return _ipcHost.SendPPReturnPresetModel(b);
        }

        public void SendRequestPresetModel(bool b)
        {
            _ipcHost.SendPPRequestPresetModel(b);
        }

        public void SendSetPermission(int permission)
        {
            _ipcHost.SendPPSetPermission(permission);
        }

        /// <summary>
        /// The event type array is forwarded as given to SendPPObsRecentTypes, and any null or
        /// empty-array handling happens in the server.
        /// </summary>
        public void SendRecentEventsTypes(EventTypeModels[] evTypes)
        {
            _ipcHost.SendPPObsRecentTypes(evTypes);
        }

        public void SendSetUserId(string lastUserId)
        {
            _ipcHost.SendPPSetUserId(lastUserId);
        }

        public void SendSetVideoContext(VideoPipeContext lastContext)
        {
            _ipcHost.SendPPSetVideoContext(lastContext);
        }

        public void SendSetAnalyticsEnabled(bool enabled)
        {
            _ipcHost.SendPPSetAnalyticsEnabled(enabled);
        }

        /// <summary>
        /// This sender is internal, so unlike the public ones it is reachable only from inside this
        /// assembly.
        /// </summary>
        internal void SendStop(bool v)
        {
            _ipcHost.SendPPStop(v);
        }

        protected override void Dispose(bool disposing)
        {
            // When disposing is false, as on a finalizer path, nothing is released. The composite
            // and the server are torn down only by an explicit Dispose.
            if (!disposing)
                return;

            // The composite is disposed before the server, so anything it holds is released while
            // the server it may depend on still exists.
            _disposables.Dispose();
            _ipcHost.Dispose();
        }
    }
}
