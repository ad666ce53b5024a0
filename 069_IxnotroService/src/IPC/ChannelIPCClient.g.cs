using System;
using System.Linq;

using UtilsIPC;
using UtilsDisposables;

using Ixnotro.Common.Models;
using Ixnotro.Core.Interfaces;
using Loggers;
using UtilsCommon;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces.Records;

namespace Ixnotro.Service.IPC
{
    public class ChannelIPCClient : DisposableBase
    {
        public ChannelIPCClient(System.Reactive.Concurrency.IScheduler ctx, string id = "")
        {
            _id = id;
            _ctx = ctx;
            _sendRequestSnapshotDisposable = _disposables.AddNew(new SerialTrack());
            _sendRequestSnapshot = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<bool>>("RequestSnapshot" + id, (long)1024, true)));
            _sendRequestTrackMapDisposable = _disposables.AddNew(new SerialTrack());
            _sendRequestTrackMap = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<bool>>("RequestTrackMap" + id, (long)1024, true)));
            _sendResetTrackMapDisposable = _disposables.AddNew(new SerialTrack());
            _sendResetTrackMap = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<bool>>("ResetTrackMap" + id, (long)1024, true)));
            _sendRequestAnalyticsModelDisposable = _disposables.AddNew(new SerialTrack());
            _sendRequestAnalyticsModel = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<bool>>("RequestAnalyticsModel" + id, (long)1024, true)));
            _send_r_ReturnAnalyticsModelDisposable = _disposables.AddNew(new SerialTrack());
            _send_r_ReturnAnalyticsModel = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<bool>>("_r_ReturnAnalyticsModel" + id, (long)1048576, true)));
            _sendRequestPresetModelDisposable = _disposables.AddNew(new SerialTrack());
            _sendRequestPresetModel = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<bool>>("RequestPresetModel" + id, (long)1024, true)));
            _sendVideoPipeContextDisposable = _disposables.AddNew(new SerialTrack());
            _sendVideoPipeContext = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<VideoPipeContext>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<VideoPipeContext>>("VideoPipeContext" + id, (long)1048576, true)));
            _sendMainWindowDisposable = _disposables.AddNew(new SerialTrack());
            _sendMainWindow = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<bool>>("MainWindow" + id, (long)1024, true)));
            _sendRequestChannelSettingsDisposable = _disposables.AddNew(new SerialTrack());
            _sendRequestChannelSettings = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<long, SettingsType>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<long, SettingsType>>("RequestChannelSettings" + id, (long)10240, true)));
            _receiveName = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<string>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<string>>("Name" + id, (long)1048576, true, false)));
            _receivePermission = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<int>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<int>>("Permission" + id, (long)1048576, true, false)));
            _receiveEvents = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<EventModelsCollection>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<EventModelsCollection>>("Events" + id, (long)2097152, true, false)));
            _receiveSnapshot = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<SnapshotModel>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<SnapshotModel>>("Snapshot" + id, (long)20971520, true, true)));
            _receiveTrackMap = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<SnapshotModel>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<SnapshotModel>>("TrackMap" + id, (long)20971520, true, true)));
            _receiveAnalyticsModel = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<AnalyticsModel>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<AnalyticsModel>>("AnalyticsModel" + id, (long)1048576, true, true)));
            _receivePresetModel = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<AnalyticsInfoModel>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<AnalyticsInfoModel>>("PresetModel" + id, (long)104448, true, true)));
            _receiveRecordingState = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<RecordingStatusModel>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<RecordingStatusModel>>("RecordingState" + id, (long)1048576, true, false)));
            _receiveDrop = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<string>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<string>>("Drop" + id, (long)1048576, true, true)));
            _receiveDoubleClick = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<bool>>("DoubleClick" + id, (long)1024, true, true)));
            _receiveRequestRemove = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<bool>>("RequestRemove" + id, (long)1024, true, true)));
            _receiveRequestVideoArchive = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<Guid>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<Guid>>("RequestVideoArchive" + id, (long)1024, true, true)));
            _receiveChannelState = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<ChannelStatesModel>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<ChannelStatesModel>>("ChannelState" + id, (long)1048576, true, false)));

            ObserveName = _receiveName.ObservePipe.Select(i => i.ObserveValue, e => LoggerEx.Log(e)).Switch();
            ObservePermission = _receivePermission.ObservePipe.Select(i => i.ObserveValue, e => LoggerEx.Log(e)).Switch();
            ObserveEvents = _receiveEvents.ObservePipe.Select(i => i.ObserveValue, e => LoggerEx.Log(e)).Switch();
            ObserveSnapshot = _receiveSnapshot.ObservePipe.Select(i => i.ObserveValue, e => LoggerEx.Log(e)).Switch();
            ObserveTrackMap = _receiveTrackMap.ObservePipe.Select(i => i.ObserveValue, e => LoggerEx.Log(e)).Switch();
            ObserveAnalyticsModel = _receiveAnalyticsModel.ObservePipe.Select(i => i.ObserveValue, e => LoggerEx.Log(e)).Switch();
            ObservePresetModel = _receivePresetModel.ObservePipe.Select(i => i.ObserveValue, e => LoggerEx.Log(e)).Switch();
            ObserveRecordingState = _receiveRecordingState.ObservePipe.Select(i => i.ObserveValue, e => LoggerEx.Log(e)).Switch();
            ObserveDrop = _receiveDrop.ObservePipe.Select(i => i.ObserveValue, e => LoggerEx.Log(e)).Switch();
            ObserveDoubleClick = _receiveDoubleClick.ObservePipe.Select(i => i.ObserveValue, e => LoggerEx.Log(e)).Switch();
            ObserveRequestRemove = _receiveRequestRemove.ObservePipe.Select(i => i.ObserveValue, e => LoggerEx.Log(e)).Switch();
            ObserveRequestVideoArchive = _receiveRequestVideoArchive.ObservePipe.Select(i => i.ObserveValue, e => LoggerEx.Log(e)).Switch();
            ObserveChannelState = _receiveChannelState.ObservePipe.Select(i => i.ObserveValue, e => LoggerEx.Log(e)).Switch();
            ObserveReady = new[] { _receiveName.ObserveReady, _receivePermission.ObserveReady, _receiveEvents.ObserveReady, _receiveSnapshot.ObserveReady, _receiveTrackMap.ObserveReady, _receiveAnalyticsModel.ObserveReady, _receivePresetModel.ObserveReady, _receiveRecordingState.ObserveReady, _receiveDrop.ObserveReady, _receiveDoubleClick.ObserveReady, _receiveRequestRemove.ObserveReady, _receiveRequestVideoArchive.ObserveReady, _receiveChannelState.ObserveReady, _sendRequestSnapshot.ObserveReady, _sendRequestTrackMap.ObserveReady, _sendResetTrackMap.ObserveReady, _sendRequestAnalyticsModel.ObserveReady, _send_r_ReturnAnalyticsModel.ObserveReady, _sendRequestPresetModel.ObserveReady, _sendVideoPipeContext.ObserveReady, _sendMainWindow.ObserveReady, _sendRequestChannelSettings.ObserveReady }.CombineLatest(_ => true);
        }

        readonly IScheduler _ctx;
        readonly SerialTrack _sendRequestSnapshotDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendRequestSnapshot;
        readonly SerialTrack _sendRequestTrackMapDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendRequestTrackMap;
        readonly SerialTrack _sendResetTrackMapDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendResetTrackMap;
        readonly SerialTrack _sendRequestAnalyticsModelDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendRequestAnalyticsModel;
        readonly SerialTrack _send_r_ReturnAnalyticsModelDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _send_r_ReturnAnalyticsModel;
        readonly SerialTrack _sendRequestPresetModelDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendRequestPresetModel;
        readonly SerialTrack _sendVideoPipeContextDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<VideoPipeContext>>> _sendVideoPipeContext;
        readonly SerialTrack _sendMainWindowDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendMainWindow;
        readonly SerialTrack _sendRequestChannelSettingsDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<long, SettingsType>>> _sendRequestChannelSettings;
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<string>>> _receiveName;
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<int>>> _receivePermission;
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<EventModelsCollection>>> _receiveEvents;
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<SnapshotModel>>> _receiveSnapshot;
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<SnapshotModel>>> _receiveTrackMap;
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<AnalyticsModel>>> _receiveAnalyticsModel;
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<AnalyticsInfoModel>>> _receivePresetModel;
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<RecordingStatusModel>>> _receiveRecordingState;
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<string>>> _receiveDrop;
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receiveDoubleClick;
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receiveRequestRemove;
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<Guid>>> _receiveRequestVideoArchive;
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<ChannelStatesModel>>> _receiveChannelState;
        string _id;

        public IObservable<IPCValueWrapper<string>> ObserveName { get; }
        public IObservable<IPCValueWrapper<int>> ObservePermission { get; }
        public IObservable<IPCValueWrapper<EventModelsCollection>> ObserveEvents { get; }
        public IObservable<IPCValueWrapper<SnapshotModel>> ObserveSnapshot { get; }
        public IObservable<IPCValueWrapper<SnapshotModel>> ObserveTrackMap { get; }
        public IObservable<IPCValueWrapper<AnalyticsModel>> ObserveAnalyticsModel { get; }
        public IObservable<IPCValueWrapper<AnalyticsInfoModel>> ObservePresetModel { get; }
        public IObservable<IPCValueWrapper<RecordingStatusModel>> ObserveRecordingState { get; }
        public IObservable<IPCValueWrapper<string>> ObserveDrop { get; }
        public IObservable<IPCValueWrapper<bool>> ObserveDoubleClick { get; }
        public IObservable<IPCValueWrapper<bool>> ObserveRequestRemove { get; }
        public IObservable<IPCValueWrapper<Guid>> ObserveRequestVideoArchive { get; }
        public IObservable<IPCValueWrapper<ChannelStatesModel>> ObserveChannelState { get; }
        public IObservable<bool> ObserveReady { get; }

        public void SendRequestSnapshot(bool value1)
        {
            _sendRequestSnapshotDisposable.Disposable = null;
            _sendRequestSnapshotDisposable.Disposable = _sendRequestSnapshot.ObservePipe
                .Take(1)
                .FinallySafe(() => { _sendRequestSnapshotDisposable.Disposable = null; }, e => LoggerEx.Log(e))
                .Subscribe(it => it.Send(new IPCValueWrapper<bool>(value1, "")), e => LoggerEx.Log(e));
        }

        public void SendRequestTrackMap(bool value1)
        {
            _sendRequestTrackMapDisposable.Disposable = null;
            _sendRequestTrackMapDisposable.Disposable = _sendRequestTrackMap.ObservePipe
                .Take(1)
                .FinallySafe(() => { _sendRequestTrackMapDisposable.Disposable = null; }, e => LoggerEx.Log(e))
                .Subscribe(it => it.Send(new IPCValueWrapper<bool>(value1, "")), e => LoggerEx.Log(e));
        }

        public void SendResetTrackMap(bool value1)
        {
            _sendResetTrackMapDisposable.Disposable = null;
            _sendResetTrackMapDisposable.Disposable = _sendResetTrackMap.ObservePipe
                .Take(1)
                .FinallySafe(() => { _sendResetTrackMapDisposable.Disposable = null; }, e => LoggerEx.Log(e))
                .Subscribe(it => it.Send(new IPCValueWrapper<bool>(value1, "")), e => LoggerEx.Log(e));
        }

        public void SendRequestAnalyticsModel(bool value1)
        {
            _sendRequestAnalyticsModelDisposable.Disposable = null;
            _sendRequestAnalyticsModelDisposable.Disposable = _sendRequestAnalyticsModel.ObservePipe
                .Take(1)
                .FinallySafe(() => { _sendRequestAnalyticsModelDisposable.Disposable = null; }, e => LoggerEx.Log(e))
                .Subscribe(it => it.Send(new IPCValueWrapper<bool>(value1, "")), e => LoggerEx.Log(e));
        }

        public void SendRequestPresetModel(bool value1)
        {
            _sendRequestPresetModelDisposable.Disposable = null;
            _sendRequestPresetModelDisposable.Disposable = _sendRequestPresetModel.ObservePipe
                .Take(1)
                .FinallySafe(() => { _sendRequestPresetModelDisposable.Disposable = null; }, e => LoggerEx.Log(e))
                .Subscribe(it => it.Send(new IPCValueWrapper<bool>(value1, "")), e => LoggerEx.Log(e));
        }

        public void SendVideoPipeContext(VideoPipeContext value1)
        {
            _sendVideoPipeContextDisposable.Disposable = null;
            _sendVideoPipeContextDisposable.Disposable = _sendVideoPipeContext.ObservePipe
                .Take(1)
                .FinallySafe(() => { _sendVideoPipeContextDisposable.Disposable = null; }, e => LoggerEx.Log(e))
                .Subscribe(it => it.Send(new IPCValueWrapper<VideoPipeContext>(value1, "")), e => LoggerEx.Log(e));
        }

        public void SendMainWindow(bool value1)
        {
            _sendMainWindowDisposable.Disposable = null;
            _sendMainWindowDisposable.Disposable = _sendMainWindow.ObservePipe
                .Take(1)
                .FinallySafe(() => { _sendMainWindowDisposable.Disposable = null; }, e => LoggerEx.Log(e))
                .Subscribe(it => it.Send(new IPCValueWrapper<bool>(value1, "")), e => LoggerEx.Log(e));
        }

        public void SendRequestChannelSettings(long value1, SettingsType value2)
        {
            _sendRequestChannelSettingsDisposable.Disposable = null;
            _sendRequestChannelSettingsDisposable.Disposable = _sendRequestChannelSettings.ObservePipe
                .Take(1)
                .FinallySafe(() => { _sendRequestChannelSettingsDisposable.Disposable = null; }, e => LoggerEx.Log(e))
                .Subscribe(it => it.Send(new IPCValueWrapper<long, SettingsType>(value1, value2, "")), e => LoggerEx.Log(e));
        }

        public IObservable<AnalyticsModel> Send_r_ReturnAnalyticsModel(bool value1)
        {
            var id = "_r_ReturnAnalyticsModel_" + _id + "_ReplayPipe";
            var disp = new CompositeTrack();
            _send_r_ReturnAnalyticsModelDisposable.Disposable = null;
            _send_r_ReturnAnalyticsModelDisposable.Disposable = disp;
            var retSubj = new Subject<AnalyticsModel>();
            bool reset = true;
            reset = false;
            var replPipe = disp.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<AnalyticsModel>>>(_ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<AnalyticsModel>>(id, (long)1048576, true, reset)));
            // The request goes out only once the reply pipe is open and listened to; the first
            // answer on it goes to the caller.
            _send_r_ReturnAnalyticsModel.ObservePipe
                .Take(1)
                .Zip(replPipe.ObservePipe.Take(1), (it, repl) => (it, repl))
                .Subscribe(p =>
                {
                    disp.AddNew(p.repl.ObserveValue.Take(1).Select(v => v.Value1).Subscribe(retSubj));
                    p.it.Send(new IPCValueWrapper<bool>(value1));
                }, e => LoggerEx.Log(e), disp)
                ;
            return retSubj;
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposing) return;
            _disposables.Dispose(e => LoggerEx.Log(e));
        }

        readonly CompositeTrack _disposables = new CompositeTrack();
    }
}
