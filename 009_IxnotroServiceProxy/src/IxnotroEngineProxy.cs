using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Timers;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces;
using Ixnotro.Service.Contract;
using Ixnotro.Service.IPC;
using Loggers;
using ValvoNia.Interfaces;
using ServiceTool;
using UtilsCommon;
using UtilsDisposables;
using UtilsIPC;

namespace Ixnotro.Service.Proxy
{


    public class IxnotroEngineProxy : DisposableBase, ILorvetiaEngine
    {
        /// <summary>
        /// Scheduler that channel-list updates are observed on and most outgoing commands are
        /// queued on; it is also handed to every VideoChannelProxy created here.
        /// </summary>
        private readonly IScheduler _ctx;
        private readonly CompositeTrack _disposables = new CompositeTrack();
        private readonly EngineIPCClient _ipcClient;
        /// <summary>
        /// Live channel proxies, changed only inside the ObserveCollectionChanged pipeline, read by
        /// GetVideoChannel and emptied on disposal.
        /// </summary>
        private List<VideoChannelProxy> _channels = new List<VideoChannelProxy>();

        public IObservable<IVideoChannel[]> ObserveCollectionChanged { get; }
        public IObservable<Unit> ObserveInitialized { get; }
        public IObservable<bool> ObserveIsOnline { get; }
        public IObservable<string[]> ObserveWebCameras { get; }
        public IObservable<GlobalConfigIpc> ObserveGlobalConfig { get; }
        public IObservable<GlobalConfigIpc> ObserveUiConfig { get; }
        public IObservable<bool> ObserveRequestUiConfig { get; }

        public IxnotroEngineProxy(int brandId, IScheduler ctx) : base(null)
        {
            _ctx = ctx;
            // Registered first so that disposal also disposes every channel proxy still held,
            // logging each failure instead of stopping, and then empties the list.
            _disposables.Add(() =>
            {
                _channels.ForEach(i => i.Dispose(e => e.Log()), e => e.Log());
                _channels.Clear();
            });
            // The IPC client's own scheduler wraps the SynchronizationContext current on the
            // constructing thread, not _ctx.
            _ipcClient = _disposables.AddNew(new EngineIPCClient(new SynchronizationContextScheduler(SynchronizationContext.Current), brandId.ToString()));

            ObserveInitialized = _ipcClient.ObserveInitialised.Select(i => Unit.Default).ReplayShare();
            ObserveIsOnline = _ipcClient.ObserveIsOnline.Select(i => i.Value1).ReplayShare();
            ObserveWebCameras = _ipcClient.ObserveWebCameras.Select(i =>
                {
                    var res = i.Value1;
                    // A null camera list is logged as "Empty" but is still passed on as null.
                    var str = res != null ? string.Join(Environment.NewLine, res) : "Empty";
                    LoggerEx.Log($"{Environment.NewLine}web cameras list: " +
                                      $"{Environment.NewLine}{str}");
                    return res;
                }, e => e.Log())
                .ReplayShare();
            // Unlike the streams above this is not replay-shared, so each subscriber subscribes to
            // the IPC stream directly.
            ObserveGlobalConfig = _ipcClient.ObserveGlobalConfig.Select(i => i.Value1, e => e.Log());
            ObserveRequestUiConfig = _ipcClient.ObserveRequestUiConfig.Select(i => i.Value1, e => e.Log());
            // The service sends one global config, which is also the config the UI shows.
            ObserveUiConfig = ObserveGlobalConfig;
            ObserveCollectionChanged = _ipcClient.ObserveCollectionChanged
                .ObserveOnSafe(_ctx)
                .Select(i => {
                    LoggerEx.Log($"PROXY ObserveCollectionChanged count: {i.Value1?.Length}");
                    return i.Value1;
                }, e => e.Log())
                .Select(it =>
                {
                    var str = String.Join(Environment.NewLine, it.Select(i => $"{i.Id} [|] {i.CreationTime.ToLongTimeString()}"));
                    LoggerEx.LogDebug1($"{Environment.NewLine}PROXY CHAN COLLECTION CHANGED id lists {Environment.NewLine}{str}");
                    // Matches held proxies by their id string against the incoming models' Id;
                    // ToAdd entries become new proxies and ToRemove entries are taken out and
                    // disposed, so a proxy lives as long as its id keeps being reported.
                    var op = _channels.UpdateJoin(it, 
                        i=>i?.Id?.Value, 
                        i=>i.Id);
                    var t = op.ToAdd.Select(i => CreateChannel(ctx, i.Id, i.ChannelsCount, i.Configured, i.CreationTime), e => e.Log()).ToArray();
                    _channels.AddRange(t);
                    op.ToRemove.ForEach(i =>
                    {
                        _channels.Remove(i);
                        i.Dispose(e=>e.Log());
                    }, e => e.Log());
                    // Emits a fresh array snapshot of the whole list after each update.
                    return _channels.OfType<IVideoChannel>().ToArray();
                }, e => e.Log())
                .ReplayShare();
        }

        /// <summary>
        /// Linear search over the current proxies; returns null when no id matches, including
        /// before the collection stream has emitted.
        /// </summary>
        public IVideoChannel GetVideoChannel(Id<ICoreChannelConfigModel> channelId)
            => _channels.FirstOrDefault(i=>i.Id == channelId);

        public IObservable<GlobalConfigIpc> GetGlobalConfig() => _ipcClient.SendGetGlobalConfig(true);

        public void CreateNewChannel(CoreChannelConfigModelIpc model)
        {
            var lmodel = model;
            // Queued on _ctx, so the caller returns before the send happens; failures go to the
            // log.
            _ctx.Schedule(() =>
            {
                _ipcClient.SendCreateNewChannel(lmodel);
            }, i => i.Log(), _disposables);
        }

        public void SetChannelCredentials(Id<ICoreChannelConfigModel> id, Credentials cred)
        {
            _ctx.Schedule(() =>
            {
                _ipcClient.SendChannelCredentials(id.Value, cred);
            }, i => i.Log(), _disposables);
        }

        public void DeleteVideoChannel(string id, bool deleteMedia)
        {
            _ctx.Schedule(() =>
            {
                _ipcClient.SendDeleteVideoChannel(id, deleteMedia);
            }, i => i.Log(), _disposables);
        }

        public void RequestInitialize()
        {
            _ctx.Schedule(() =>
            {
                _ipcClient.SendRequestInitialize(true);
            }, i => i.Log(), _disposables);
        }

        public void PingUi()
        {
            // Sent directly on the calling thread, not queued on _ctx.
            _ipcClient.SendPingUi(true);
        }

        public void SetGlobalStoragePathes(string snapPath, string recPath)
        {
            _ipcClient.SendSetGlobalStoragesPath(snapPath, recPath);
        }

        public void SetRecentEventsTypes(EventTypeModels[] eventTypes)
        {
            _ctx.Schedule(() =>
            {
                _ipcClient.SendRecentEventsTypes(eventTypes);
            }, i => i.Log(), _disposables);
        }

        public void SetGlobalConfig(GlobalConfigIpc c)
        {
            _ctx.Schedule(() =>
            {
                _ipcClient.SendSetGlobalConfig(c);
            }, i => i.Log(), _disposables);
        }

        public void SetUiConfig(UiConfigIpc c)
        {
            _ctx.Schedule(() =>
            {
                _ipcClient.SendUiConfig(c);
            }, i => i.Log(), _disposables);
        }

        private VideoChannelProxy CreateChannel(IScheduler ctx, string id, int chanNum, bool configured,
            DateTime creationTime)
        {
            return new VideoChannelProxy(ctx, id, chanNum, configured, creationTime);
        }

        protected override void Dispose(bool disposing)
        {
            // The finalizer path does nothing; managed teardown disposes the IPC client and
            // channel proxies through _disposables and logs any errors.
            if(!disposing)
                return;

            _disposables.Dispose(e => e.Log());
        }


    }
}
