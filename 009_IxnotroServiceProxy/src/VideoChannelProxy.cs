/*
 * Presents a video channel hosted behind an IPC link as an IVideoChannel. The constructor builds a
 * channel IPC client for the given id and derives a one-shot readiness signal from it. Each public
 * observable waits for that signal, then switches to the matching client stream, unwraps its
 * Value1 payload, shares it and delivers it on the supplied scheduler. Commands go through the
 * same readiness gate, and each keeps one subscription field that a repeated call replaces.
 * Disposal releases those pending subscriptions first and the client last.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Records;
using Ixnotro.Core.Interfaces.Results;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Service.IPC;
using UtilsCommon;
using UtilsDisposables;
using System.Reactive.Concurrency;
using Loggers;

namespace Ixnotro.Service.Proxy
{
    public class VideoChannelProxy : DisposableBase, IVideoChannel
    {
        /// <summary>
        /// Added to _disposables when created, so its lifetime ends with this proxy's Dispose.
        /// </summary>
        private readonly ChannelIPCClient _ipcClient;
        private readonly IScheduler _ctx;

        public bool Configured { get;  }
        public Id<ICoreChannelConfigModel> Id { get; }
        public int ChannelsCount { get;  }
        public DateTime CreationTime { get; }
        public IObservable<string> ObserveName { get; }
        public IObservable<EventModelsCollection> ObserveEvents { get; }
        public IObservable<SnapshotModel> ObserveSnapshot { get; }
        public IObservable<SnapshotModel> ObserveTrackMap { get; }
        public IObservable<AnalyticsModel> ObserveAnalyticsModel { get; }
        public IObservable<AnalyticsInfoModel> ObservePresetModel { get; }
        public IObservable<PlayerServiceResult.Result> ObserveChannelRequest { get; }
        public IObservable<RecordingStatusModel> ObserveRecordingState { get; }
        public IObservable<string> ObserveDrop { get; }
        public IObservable<ChannelStates> ObservePlayerState { get; }
        public IObservable<int> ObserveChanelPermission { get; }

        /// <summary>
        /// Readiness gate used by every stream and every command; Take(1) limits it to at most one
        /// value, the first ready notification from the client.
        /// </summary>
        private IObservable<bool> obsReady { get; }

        /// <summary>
        /// Owns the IPC client; disposed after the command subscriptions in Dispose.
        /// </summary>
        private readonly CompositeTrack _disposables = new CompositeTrack();
        private readonly string id;
        /// <summary>
        /// Each command keeps its own pending subscription to obsReady, so a new call can cancel
        /// the earlier one before it is sent.
        /// </summary>
        private IDisposable requestSnapshot;
        private IDisposable requestTrackMap;
        private IDisposable resetTrackMap;
        private IDisposable requestAnalyticsModel;
        private IDisposable setVideoPipeContext;
        private IDisposable requestChannelSettings;
        private IDisposable setMainWindowOn;

        /// <summary>
        /// Only builds the observable chains; the chains are not subscribed here, so nothing is
        /// read from the client until a consumer subscribes.
        /// </summary>
        public VideoChannelProxy(IScheduler ctx, string id, int chanNum, bool configured, DateTime cretionTime) : base(null)
        {
            Configured = configured;
            ChannelsCount = chanNum;
            _ctx = ctx;
            this.id = id;
            CreationTime = cretionTime;
            _ipcClient = _disposables.AddNew(new ChannelIPCClient(ctx, id));
            Id = new Id<ICoreChannelConfigModel>(id);

            obsReady = _ipcClient.ObserveReady.Take(1).Select(i =>
            {
                LoggerEx.LogDebug1("Channel ready");
                return i;
            }).ReplayShare();

            // Because obsReady yields at most one value, Select produces a single inner stream and
            // Concat subscribes to the client's permission stream only after readiness; before
            // that, subscribers receive nothing.
            ObserveChanelPermission = obsReady.Select(_ => _ipcClient.ObservePermission)
                .Concat()
                .Select(i =>
                {
                    LoggerEx.LogDebug1(Environment.NewLine + "UI CHANNEL PERMISSION RECEIVED    " + i.Value1);
                    return i.Value1;
                },
                e => LoggerEx.Log(e)).ReplayShare().ObserveOnSafe(ctx);

            // Each IPC state payload is mapped into ChannelStates through ChannelStateEx.Convert
            // before being shared.
            ObservePlayerState = obsReady.Select(_ => _ipcClient.ObserveChannelState)
                .Concat()
                .Select(i => Core.Interfaces.Records.ChannelStateEx.Convert(i.Value1),
                    e => LoggerEx.Log(e)).ReplayShare().ObserveOnSafe(ctx);

            ObserveName = obsReady.Select(_ => _ipcClient.ObserveName)
                .Concat()
                .Select(i => i.Value1,
                    e => LoggerEx.Log(e)).ReplayShare().ObserveOnSafe(ctx);

            ObserveEvents = obsReady.Select(_ => _ipcClient.ObserveEvents)
                .Concat()
                .Select(it => it.Value1,
                    e => LoggerEx.Log(e)).ReplayShare().ObserveOnSafe(ctx);

            ObserveSnapshot = obsReady.Select(_ => _ipcClient.ObserveSnapshot)
                .Concat()
                .Select(i => i.Value1,
                    e => LoggerEx.Log(e)).ReplayShare().ObserveOnSafe(ctx);

            ObserveTrackMap = obsReady.Select(_ => _ipcClient.ObserveTrackMap)
                .Concat()
                .Select(i => i.Value1,
                    e => LoggerEx.Log(e)).ReplayShare().ObserveOnSafe(ctx);


            ObserveAnalyticsModel = obsReady.Select(_ => _ipcClient.ObserveAnalyticsModel)
                .Concat()
                .Select(i => i.Value1,
                    e => LoggerEx.Log(e)).ReplayShare().ObserveOnSafe(ctx);

            ObservePresetModel = obsReady.Select(_ => _ipcClient.ObservePresetModel)
                .Concat()
                .Select(i => i.Value1,
                    e => LoggerEx.Log(e)).ReplayShare().ObserveOnSafe(ctx);

            ObserveRecordingState = obsReady.Select(_ => _ipcClient.ObserveRecordingState)
                .Concat()
                .Select(i => i.Value1,
                    e => LoggerEx.Log(e)).ReplayShare().ObserveOnSafe(ctx);

            ObserveDrop = obsReady.Select(_ => _ipcClient.ObserveDrop)
                .Concat()
                .Select(i => i.Value1,
                    e => LoggerEx.Log(e)).ReplayShare().ObserveOnSafe(ctx);

            // Folds three client request streams into one result stream: double-click and
            // remove-request carry Unit.Default, while the video-archive request passes its Value1
            // payload into ReturnWithRequestVideoArchive.
            ObserveChannelRequest =
                obsReady.Select(_ => _ipcClient.ObserveDoubleClick).Concat()
                    .Select(_ => PlayerServiceResult.Result.ReturnWithDoubleClick(Unit.Default),
                        e => LoggerEx.Log(e, Id.Value))
                    .Merge(obsReady.Select(_ => _ipcClient.ObserveRequestRemove).Concat()
                        .Select(_ => PlayerServiceResult.Result.ReturnWithRequestRemove(Unit.Default),
                            e => LoggerEx.Log(e, Id.Value)))
                    .Merge(obsReady.Select(_ => _ipcClient.ObserveRequestVideoArchive).Concat()
                        .Select(i => i.Value1, e => LoggerEx.Log(e))
                        .Select(PlayerServiceResult.Result.ReturnWithRequestVideoArchive,
                            e => LoggerEx.Log(e, Id.Value)))
                    .Share().ObserveOnSafe(ctx);
        }

        /// <summary>
        /// Disposing the previous subscription first means at most one snapshot request is pending.
        /// A second call made before the channel is ready replaces the first rather than queuing
        /// another send.
        /// </summary>
        public void RequestSnapshot()
        {
            requestSnapshot?.Dispose();
            requestSnapshot = obsReady.Subscribe(_ => { _ipcClient.SendRequestSnapshot(true); },
                e => LoggerEx.LogDebug1(e));
        }

        public void RequestTrackMap()
        {
            requestTrackMap?.Dispose();
            requestTrackMap = obsReady.Subscribe(_ => { _ipcClient.SendRequestTrackMap(true); },
                e => LoggerEx.LogDebug1(e));
        }

        /// <summary>
        /// Follows the same replace-then-wait pattern as RequestSnapshot, sending a track-map reset
        /// once the channel is ready.
        /// </summary>
        public void ResetTrackMap()
        {
            resetTrackMap?.Dispose();
            resetTrackMap = obsReady.Subscribe(_ => { _ipcClient.SendResetTrackMap(true); },
                e => LoggerEx.LogDebug1(e));
        }

        public void RequestAnalyticsModel()
        {
            requestAnalyticsModel?.Dispose();
            requestAnalyticsModel = obsReady.Subscribe(_ => { _ipcClient.SendRequestAnalyticsModel(true); },
                e => LoggerEx.LogDebug1(e));
        }

        /// <summary>
        /// Unlike the void commands, this returns a cold observable. Nothing is sent until it is
        /// subscribed, and each subscription sends its own request. Merge flattens the observable
        /// returned by Send_r_ReturnAnalyticsModel into the analytics models themselves.
        /// </summary>
        public IObservable<AnalyticsModel> ReturnAnalyticsModel()
        {
            return obsReady.Take(1).Select(_ => _ipcClient.Send_r_ReturnAnalyticsModel(true),
                e => LoggerEx.LogDebug1(e)).Merge();
        }

        /// <summary>
        /// The context is captured in the closure, so the value sent is the one passed to the
        /// latest call.
        /// </summary>
        public void SetVideoPipeContext(VideoPipeContext context)
        {
            setVideoPipeContext?.Dispose();
            setVideoPipeContext = obsReady.Subscribe(_ => { _ipcClient.SendVideoPipeContext(context); },
                e => LoggerEx.LogDebug1(e));
        }

        /// <summary>
        /// ownerHandle and settingsType are captured and sent together as one request once the
        /// channel is ready.
        /// </summary>
        public void RequestChannelSettings(long ownerHandle, SettingsType settingsType)
        {
            requestChannelSettings?.Dispose();
            requestChannelSettings = obsReady.Subscribe(_ =>
                {
                    _ipcClient.SendRequestChannelSettings(ownerHandle, settingsType);
                },
                e => LoggerEx.LogDebug1(e));
        }

        /// <summary>
        /// The flag from the most recent call is the one sent, since each call cancels the pending
        /// send from the call before it.
        /// </summary>
        public void SetWainWindowOn(bool ison)
        {
            setMainWindowOn?.Dispose();
            setMainWindowOn = obsReady.Subscribe(_ =>
                {
                    _ipcClient.SendMainWindow(ison);
                },
                e => LoggerEx.LogDebug1(e));
        }

        /// <summary>
        /// Nothing is released on the finalizer path; managed subscriptions and the client are torn
        /// down only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            requestSnapshot?.Dispose();
            requestTrackMap?.Dispose();
            resetTrackMap?.Dispose();
            requestAnalyticsModel?.Dispose();
            setVideoPipeContext?.Dispose();
            requestChannelSettings?.Dispose();
            setMainWindowOn?.Dispose();
            // Disposed last so that the pending command subscriptions are cut before the client
            // they target goes away; errors raised while disposing are logged.
            _disposables?.Dispose(e => LoggerEx.Log(e));
        }
    }
}
