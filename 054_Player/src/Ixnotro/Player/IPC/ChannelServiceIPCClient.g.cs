using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Ixnotro.Common;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Core.Interfaces;
using UtilsCommon;
using UtilsDisposables;
using UtilsIPC;
using Loggers;
namespace Ixnotro.Player.IPC{
    public class ChannelServiceIPCClient: DisposableBase{
        readonly CompositeTrack _disposables = new CompositeTrack();
        readonly IScheduler _ctx;
        readonly SerialTrack _sendPPRecordModelDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<global::Player.Contracts.ChannelRecordingModel>>> _sendPPRecordModel;
        readonly SerialTrack _sendPPHostAddressDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<Uri,Uri>>> _sendPPHostAddress;
        readonly SerialTrack _sendPPStorageModelDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<global::Player.Contracts.ChannelStorageModel>>> _sendPPStorageModel;
        readonly SerialTrack _sendPPInfoModelDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<global::Player.Contracts.ChannelInfoModel>>> _sendPPInfoModel;
        readonly SerialTrack _sendPPChangePlaybackModelDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<Ixnotro.Core.Interfaces.PlaybackConfigModelIpc>>> _sendPPChangePlaybackModel;
        readonly SerialTrack _sendPPRestartDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendPPRestart;
        readonly SerialTrack _sendPPShutdownReadyDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendPPShutdownReady;
        readonly SerialTrack _sendPPRequestInitDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendPPRequestInit;
        readonly SerialTrack _sendPPChannelStateDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<global::Player.Contracts.VideoStateModel>>> _sendPPChannelState;
        readonly SerialTrack _sendPPSetStartedDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendPPSetStarted;
        readonly SerialTrack _sendPPUserConfiguredDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendPPUserConfigured;
        readonly SerialTrack _sendPPDoubleClickRequestDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendPPDoubleClickRequest;
        readonly SerialTrack _sendPPRemoveRequestDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendPPRemoveRequest;
        readonly SerialTrack _sendPPRecordingStateDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<RecordingStatusModel>>> _sendPPRecordingState;
        readonly SerialTrack _sendPPNewRecordingDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<string>>> _sendPPNewRecording;
        readonly SerialTrack _sendPPRecordingDoneDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<string>>> _sendPPRecordingDone;
        readonly SerialTrack _sendPPDropRequestDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<string>>> _sendPPDropRequest;
        readonly SerialTrack _sendPPSetEventsDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<EventModelsCollection>>> _sendPPSetEvents;
        readonly SerialTrack _sendPPSetHeatmapDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<HeatMapModel>>> _sendPPSetHeatmap;
        readonly SerialTrack _sendPPSetAnalyticsModelDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<AnalyticsModel>>> _sendPPSetAnalyticsModel;
        readonly SerialTrack _sendPPSetAnalyticsResetDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<ResetModel>>> _sendPPSetAnalyticsReset;
        readonly SerialTrack _sendPPSetPresetModelDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<AnalyticsInfoModel>>> _sendPPSetPresetModel;
        readonly SerialTrack _sendPPVideoArchiveRequestDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<System.Guid>>> _sendPPVideoArchiveRequest;
        readonly SerialTrack _sendPPSetHistogramDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.HistogramModelData[]>>> _sendPPSetHistogram;
        readonly SerialTrack _sendPPSetSnapshotDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.SnapshotInfo>>> _sendPPSetSnapshot;
        readonly SerialTrack _sendPPSetTrackMapDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.SnapshotInfo>>> _sendPPSetTrackMap;
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<ChannelStorageConfigIpc>>> _receivePPChannelStorageConfig;
        public IObservable<IPCValueWrapper<ChannelStorageConfigIpc>> ObservePPChannelStorageConfig{ get; }
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<StorageConfigIpc>>> _receivePPStorageConfig;
        public IObservable<IPCValueWrapper<StorageConfigIpc>> ObservePPStorageConfig{ get; }
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<CoreRecordingConfigIpc>>> _receivePPCoreRecordingConfig;
        public IObservable<IPCValueWrapper<CoreRecordingConfigIpc>> ObservePPCoreRecordingConfig{ get; }
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<Ixnotro.Core.Interfaces.PlaybackConfigModelIpc,Ixnotro.Core.Interfaces.PlaybackConfigModelIpc>>> _receivePPSetPlaybackConfig;
        public IObservable<IPCValueWrapper<Ixnotro.Core.Interfaces.PlaybackConfigModelIpc,Ixnotro.Core.Interfaces.PlaybackConfigModelIpc>> ObservePPSetPlaybackConfig{ get; }
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<VideoPipeContext>>> _receivePPSetVideoContext;
        public IObservable<IPCValueWrapper<VideoPipeContext>> ObservePPSetVideoContext{ get; }
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<UiConfigIpc>>> _receivePPSetUiConfig;
        public IObservable<IPCValueWrapper<UiConfigIpc>> ObservePPSetUiConfig{ get; }
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receivePPSetMainWindow;
        public IObservable<IPCValueWrapper<bool>> ObservePPSetMainWindow{ get; }
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receivePPServerShutdown;
        public IObservable<IPCValueWrapper<bool>> ObservePPServerShutdown{ get; }
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<int>>> _receivePPSetPermission;
        public IObservable<IPCValueWrapper<int>> ObservePPSetPermission{ get; }
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receivePPStop;
        public IObservable<IPCValueWrapper<bool>> ObservePPStop{ get; }
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receivePPDeleteChannel;
        public IObservable<IPCValueWrapper<bool>> ObservePPDeleteChannel{ get; }
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.EventTypeModels[]>>> _receivePPObsRecentTypes;
        public IObservable<IPCValueWrapper<Ixnotro.Common.Models.EventTypeModels[]>> ObservePPObsRecentTypes{ get; }
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<string>>> _receivePPSetUserId;
        public IObservable<IPCValueWrapper<string>> ObservePPSetUserId{ get; }
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receivePPSetAnalyticsEnabled;
        public IObservable<IPCValueWrapper<bool>> ObservePPSetAnalyticsEnabled{ get; }
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receivePPSetHistogrammDisabled;
        public IObservable<IPCValueWrapper<bool>> ObservePPSetHistogrammDisabled{ get; }
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receivePPSetIsOnline;
        public IObservable<IPCValueWrapper<bool>> ObservePPSetIsOnline{ get; }
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<string>>> _receivePPSetName;
        public IObservable<IPCValueWrapper<string>> ObservePPSetName{ get; }
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<uint>>> _receivePPSetLocationPermission;
        public IObservable<IPCValueWrapper<uint>> ObservePPSetLocationPermission{ get; }
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receivePPSetUseMetric;
        public IObservable<IPCValueWrapper<bool>> ObservePPSetUseMetric{ get; }
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receivePPSetConfigured;
        public IObservable<IPCValueWrapper<bool>> ObservePPSetConfigured{ get; }
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receivePPRequestSnapshot;
        public IObservable<IPCValueWrapper<bool>> ObservePPRequestSnapshot{ get; }
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receivePPRequestTracMap;
        public IObservable<IPCValueWrapper<bool>> ObservePPRequestTracMap{ get; }
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receivePPResetTrackMap;
        public IObservable<IPCValueWrapper<bool>> ObservePPResetTrackMap{ get; }
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.ChannelSettingsModel>>> _receivePPRequestChannelSettings;
        public IObservable<IPCValueWrapper<Ixnotro.Common.Models.ChannelSettingsModel>> ObservePPRequestChannelSettings{ get; }
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receivePPRequestAnalyticsModel;
        public IObservable<IPCValueWrapper<bool>> ObservePPRequestAnalyticsModel{ get; }
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receivePPReturnAnalyticsModel;
        public IObservable<IPCValueWrapper<bool>> ObservePPReturnAnalyticsModel{ get; }
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receivePPRequestPresetModel;
        public IObservable<IPCValueWrapper<bool>> ObservePPRequestPresetModel{ get; }
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receivePPReturnPresetModel;
        public IObservable<IPCValueWrapper<bool>> ObservePPReturnPresetModel{ get; }
        public IObservable<bool> ObserveReady{ get; }
        public void SendPPRecordModel(global::Player.Contracts.ChannelRecordingModel value1){
            _sendPPRecordModelDisposable.Disposable=null;
            _sendPPRecordModelDisposable.Disposable=_sendPPRecordModel.ObservePipe.Take(1).FinallySafe((Action)(()=>{_sendPPRecordModelDisposable.Disposable=null;}),(e)=>Loggers.LoggerEx.Log(e)).Subscribe((it)=>{it.Send(new IPCValueWrapper<global::Player.Contracts.ChannelRecordingModel>(value1,""));},(e)=>Loggers.LoggerEx.Log(e));
        }
        public void SendPPHostAddress(Uri value1,Uri value2){
            _sendPPHostAddressDisposable.Disposable=null;
            _sendPPHostAddressDisposable.Disposable=_sendPPHostAddress.ObservePipe.Take(1).FinallySafe((Action)(()=>{_sendPPHostAddressDisposable.Disposable=null;}),(e)=>Loggers.LoggerEx.Log(e)).Subscribe((it)=>{it.Send(new IPCValueWrapper<Uri,Uri>(value1,value2,""));},(e)=>Loggers.LoggerEx.Log(e));
        }
        public void SendPPStorageModel(global::Player.Contracts.ChannelStorageModel value1){
            _sendPPStorageModelDisposable.Disposable=null;
            _sendPPStorageModelDisposable.Disposable=_sendPPStorageModel.ObservePipe.Take(1).FinallySafe((Action)(()=>{_sendPPStorageModelDisposable.Disposable=null;}),(e)=>Loggers.LoggerEx.Log(e)).Subscribe((it)=>{it.Send(new IPCValueWrapper<global::Player.Contracts.ChannelStorageModel>(value1,""));},(e)=>Loggers.LoggerEx.Log(e));
        }
        public void SendPPInfoModel(global::Player.Contracts.ChannelInfoModel value1){
            _sendPPInfoModelDisposable.Disposable=null;
            _sendPPInfoModelDisposable.Disposable=_sendPPInfoModel.ObservePipe.Take(1).FinallySafe((Action)(()=>{_sendPPInfoModelDisposable.Disposable=null;}),(e)=>Loggers.LoggerEx.Log(e)).Subscribe((it)=>{it.Send(new IPCValueWrapper<global::Player.Contracts.ChannelInfoModel>(value1,""));},(e)=>Loggers.LoggerEx.Log(e));
        }
        public void SendPPChangePlaybackModel(Ixnotro.Core.Interfaces.PlaybackConfigModelIpc value1){
            _sendPPChangePlaybackModelDisposable.Disposable=null;
            _sendPPChangePlaybackModelDisposable.Disposable=_sendPPChangePlaybackModel.ObservePipe.Take(1).FinallySafe((Action)(()=>{_sendPPChangePlaybackModelDisposable.Disposable=null;}),(e)=>Loggers.LoggerEx.Log(e)).Subscribe((it)=>{it.Send(new IPCValueWrapper<Ixnotro.Core.Interfaces.PlaybackConfigModelIpc>(value1,""));},(e)=>Loggers.LoggerEx.Log(e));
        }
        public void SendPPRestart(bool value1){
            _sendPPRestartDisposable.Disposable=null;
            _sendPPRestartDisposable.Disposable=_sendPPRestart.ObservePipe.Take(1).FinallySafe((Action)(()=>{_sendPPRestartDisposable.Disposable=null;}),(e)=>Loggers.LoggerEx.Log(e)).Subscribe((it)=>{it.Send(new IPCValueWrapper<bool>(value1,""));},(e)=>Loggers.LoggerEx.Log(e));
        }
        public void SendPPShutdownReady(bool value1){
            _sendPPShutdownReadyDisposable.Disposable=null;
            _sendPPShutdownReadyDisposable.Disposable=_sendPPShutdownReady.ObservePipe.Take(1).FinallySafe((Action)(()=>{_sendPPShutdownReadyDisposable.Disposable=null;}),(e)=>Loggers.LoggerEx.Log(e)).Subscribe((it)=>{it.Send(new IPCValueWrapper<bool>(value1,""));},(e)=>Loggers.LoggerEx.Log(e));
        }
        public void SendPPRequestInit(bool value1){
            _sendPPRequestInitDisposable.Disposable=null;
            _sendPPRequestInitDisposable.Disposable=_sendPPRequestInit.ObservePipe.Take(1).FinallySafe((Action)(()=>{_sendPPRequestInitDisposable.Disposable=null;}),(e)=>Loggers.LoggerEx.Log(e)).Subscribe((it)=>{it.Send(new IPCValueWrapper<bool>(value1,""));},(e)=>Loggers.LoggerEx.Log(e));
        }
        public void SendPPChannelState(global::Player.Contracts.VideoStateModel value1){
            _sendPPChannelStateDisposable.Disposable=null;
            _sendPPChannelStateDisposable.Disposable=_sendPPChannelState.ObservePipe.Take(1).FinallySafe((Action)(()=>{_sendPPChannelStateDisposable.Disposable=null;}),(e)=>Loggers.LoggerEx.Log(e)).Subscribe((it)=>{it.Send(new IPCValueWrapper<global::Player.Contracts.VideoStateModel>(value1,""));},(e)=>Loggers.LoggerEx.Log(e));
        }
        public void SendPPSetStarted(bool value1){
            _sendPPSetStartedDisposable.Disposable=null;
            _sendPPSetStartedDisposable.Disposable=_sendPPSetStarted.ObservePipe.Take(1).FinallySafe((Action)(()=>{_sendPPSetStartedDisposable.Disposable=null;}),(e)=>Loggers.LoggerEx.Log(e)).Subscribe((it)=>{it.Send(new IPCValueWrapper<bool>(value1,""));},(e)=>Loggers.LoggerEx.Log(e));
        }
        public void SendPPUserConfigured(bool value1){
            _sendPPUserConfiguredDisposable.Disposable=null;
            _sendPPUserConfiguredDisposable.Disposable=_sendPPUserConfigured.ObservePipe.Take(1).FinallySafe((Action)(()=>{_sendPPUserConfiguredDisposable.Disposable=null;}),(e)=>Loggers.LoggerEx.Log(e)).Subscribe((it)=>{it.Send(new IPCValueWrapper<bool>(value1,""));},(e)=>Loggers.LoggerEx.Log(e));
        }
        public void SendPPDoubleClickRequest(bool value1){
            _sendPPDoubleClickRequestDisposable.Disposable=null;
            _sendPPDoubleClickRequestDisposable.Disposable=_sendPPDoubleClickRequest.ObservePipe.Take(1).FinallySafe((Action)(()=>{_sendPPDoubleClickRequestDisposable.Disposable=null;}),(e)=>Loggers.LoggerEx.Log(e)).Subscribe((it)=>{it.Send(new IPCValueWrapper<bool>(value1,""));},(e)=>Loggers.LoggerEx.Log(e));
        }
        public void SendPPRemoveRequest(bool value1){
            _sendPPRemoveRequestDisposable.Disposable=null;
            _sendPPRemoveRequestDisposable.Disposable=_sendPPRemoveRequest.ObservePipe.Take(1).FinallySafe((Action)(()=>{_sendPPRemoveRequestDisposable.Disposable=null;}),(e)=>Loggers.LoggerEx.Log(e)).Subscribe((it)=>{it.Send(new IPCValueWrapper<bool>(value1,""));},(e)=>Loggers.LoggerEx.Log(e));
        }
        public void SendPPRecordingState(Ixnotro.Common.Types.RecordingStatusModel value1){
            _sendPPRecordingStateDisposable.Disposable=null;
            _sendPPRecordingStateDisposable.Disposable=_sendPPRecordingState.ObservePipe.Take(1).FinallySafe((Action)(()=>{_sendPPRecordingStateDisposable.Disposable=null;}),(e)=>Loggers.LoggerEx.Log(e)).Subscribe((it)=>{it.Send(new IPCValueWrapper<Ixnotro.Common.Types.RecordingStatusModel>(value1,""));},(e)=>Loggers.LoggerEx.Log(e));
        }
        public void SendPPNewRecording(string value1){
            _sendPPNewRecordingDisposable.Disposable=null;
            _sendPPNewRecordingDisposable.Disposable=_sendPPNewRecording.ObservePipe.Take(1).FinallySafe((Action)(()=>{_sendPPNewRecordingDisposable.Disposable=null;}),(e)=>Loggers.LoggerEx.Log(e)).Subscribe((it)=>{it.Send(new IPCValueWrapper<string>(value1,""));},(e)=>Loggers.LoggerEx.Log(e));
        }
        public void SendPPRecordingDone(string value1){
            _sendPPRecordingDoneDisposable.Disposable=null;
            _sendPPRecordingDoneDisposable.Disposable=_sendPPRecordingDone.ObservePipe.Take(1).FinallySafe((Action)(()=>{_sendPPRecordingDoneDisposable.Disposable=null;}),(e)=>Loggers.LoggerEx.Log(e)).Subscribe((it)=>{it.Send(new IPCValueWrapper<string>(value1,""));},(e)=>Loggers.LoggerEx.Log(e));
        }
        public void SendPPDropRequest(string value1){
            _sendPPDropRequestDisposable.Disposable=null;
            _sendPPDropRequestDisposable.Disposable=_sendPPDropRequest.ObservePipe.Take(1).FinallySafe((Action)(()=>{_sendPPDropRequestDisposable.Disposable=null;}),(e)=>Loggers.LoggerEx.Log(e)).Subscribe((it)=>{it.Send(new IPCValueWrapper<string>(value1,""));},(e)=>Loggers.LoggerEx.Log(e));
        }
        public void SendPPSetEvents(Ixnotro.Common.Models.EventModelsCollection value1){
            _sendPPSetEventsDisposable.Disposable=null;
            _sendPPSetEventsDisposable.Disposable=_sendPPSetEvents.ObservePipe.Take(1).FinallySafe((Action)(()=>{_sendPPSetEventsDisposable.Disposable=null;}),(e)=>Loggers.LoggerEx.Log(e)).Subscribe((it)=>{it.Send(new IPCValueWrapper<Ixnotro.Common.Models.EventModelsCollection>(value1,""));},(e)=>Loggers.LoggerEx.Log(e));
        }
        public void SendPPSetHeatmap(Ixnotro.Common.Models.HeatMapModel value1){
            _sendPPSetHeatmapDisposable.Disposable=null;
            _sendPPSetHeatmapDisposable.Disposable=_sendPPSetHeatmap.ObservePipe.Take(1).FinallySafe((Action)(()=>{_sendPPSetHeatmapDisposable.Disposable=null;}),(e)=>Loggers.LoggerEx.Log(e)).Subscribe((it)=>{it.Send(new IPCValueWrapper<Ixnotro.Common.Models.HeatMapModel>(value1,""));},(e)=>Loggers.LoggerEx.Log(e));
        }
        public void SendPPSetAnalyticsModel(Ixnotro.Common.Models.AnalyticsModel value1){
            _sendPPSetAnalyticsModelDisposable.Disposable=null;
            _sendPPSetAnalyticsModelDisposable.Disposable=_sendPPSetAnalyticsModel.ObservePipe.Take(1).FinallySafe((Action)(()=>{_sendPPSetAnalyticsModelDisposable.Disposable=null;}),(e)=>Loggers.LoggerEx.Log(e)).Subscribe((it)=>{it.Send(new IPCValueWrapper<Ixnotro.Common.Models.AnalyticsModel>(value1,""));},(e)=>Loggers.LoggerEx.Log(e));
        }
        public void SendPPSetAnalyticsReset(Ixnotro.Common.Models.ResetModel value1){
            _sendPPSetAnalyticsResetDisposable.Disposable=null;
            _sendPPSetAnalyticsResetDisposable.Disposable=_sendPPSetAnalyticsReset.ObservePipe.Take(1).FinallySafe((Action)(()=>{_sendPPSetAnalyticsResetDisposable.Disposable=null;}),(e)=>Loggers.LoggerEx.Log(e)).Subscribe((it)=>{it.Send(new IPCValueWrapper<Ixnotro.Common.Models.ResetModel>(value1,""));},(e)=>Loggers.LoggerEx.Log(e));
        }
        public void SendPPSetPresetModel(Ixnotro.Common.Models.AnalyticsInfoModel value1){
            _sendPPSetPresetModelDisposable.Disposable=null;
            _sendPPSetPresetModelDisposable.Disposable=_sendPPSetPresetModel.ObservePipe.Take(1).FinallySafe((Action)(()=>{_sendPPSetPresetModelDisposable.Disposable=null;}),(e)=>Loggers.LoggerEx.Log(e)).Subscribe((it)=>{it.Send(new IPCValueWrapper<Ixnotro.Common.Models.AnalyticsInfoModel>(value1,""));},(e)=>Loggers.LoggerEx.Log(e));
        }
        public void SendPPVideoArchiveRequest(System.Guid value1){
            _sendPPVideoArchiveRequestDisposable.Disposable=null;
            _sendPPVideoArchiveRequestDisposable.Disposable=_sendPPVideoArchiveRequest.ObservePipe.Take(1).FinallySafe((Action)(()=>{_sendPPVideoArchiveRequestDisposable.Disposable=null;}),(e)=>Loggers.LoggerEx.Log(e)).Subscribe((it)=>{it.Send(new IPCValueWrapper<System.Guid>(value1,""));},(e)=>Loggers.LoggerEx.Log(e));
        }
        public void SendPPSetHistogram(Ixnotro.Common.Models.HistogramModelData[] value1){
            _sendPPSetHistogramDisposable.Disposable=null;
            _sendPPSetHistogramDisposable.Disposable=_sendPPSetHistogram.ObservePipe.Take(1).FinallySafe((Action)(()=>{_sendPPSetHistogramDisposable.Disposable=null;}),(e)=>Loggers.LoggerEx.Log(e)).Subscribe((it)=>{it.Send(new IPCValueWrapper<Ixnotro.Common.Models.HistogramModelData[]>(value1,""));},(e)=>Loggers.LoggerEx.Log(e));
        }
        public void SendPPSetSnapshot(Ixnotro.Common.Models.SnapshotInfo value1){
            _sendPPSetSnapshotDisposable.Disposable=null;
            _sendPPSetSnapshotDisposable.Disposable=_sendPPSetSnapshot.ObservePipe.Take(1).FinallySafe((Action)(()=>{_sendPPSetSnapshotDisposable.Disposable=null;}),(e)=>Loggers.LoggerEx.Log(e)).Subscribe((it)=>{it.Send(new IPCValueWrapper<Ixnotro.Common.Models.SnapshotInfo>(value1,""));},(e)=>Loggers.LoggerEx.Log(e));
        }
        public void SendPPSetTrackMap(Ixnotro.Common.Models.SnapshotInfo value1){
            _sendPPSetTrackMapDisposable.Disposable=null;
            _sendPPSetTrackMapDisposable.Disposable=_sendPPSetTrackMap.ObservePipe.Take(1).FinallySafe((Action)(()=>{_sendPPSetTrackMapDisposable.Disposable=null;}),(e)=>Loggers.LoggerEx.Log(e)).Subscribe((it)=>{it.Send(new IPCValueWrapper<Ixnotro.Common.Models.SnapshotInfo>(value1,""));},(e)=>Loggers.LoggerEx.Log(e));
        }
                public ChannelServiceIPCClient(IScheduler ctx,ChannelServiceIPCClientModel retModel,string id=""){
                    _id=id;
                    _ctx=ctx;
                    _sendPPRecordModelDisposable=_disposables.AddNew(new SerialTrack());
                    _sendPPRecordModel=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<global::Player.Contracts.ChannelRecordingModel>>>(ctx,()=> new SendMemoryPipe<IPCValueWrapper<global::Player.Contracts.ChannelRecordingModel>>("PPRecordModel"+id, 1048576L, true)));
                    _sendPPHostAddressDisposable=_disposables.AddNew(new SerialTrack());
                    _sendPPHostAddress=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<Uri,Uri>>>(ctx,()=> new SendMemoryPipe<IPCValueWrapper<Uri,Uri>>("PPHostAddress"+id, 1048576L, true)));
                    _sendPPStorageModelDisposable=_disposables.AddNew(new SerialTrack());
                    _sendPPStorageModel=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<global::Player.Contracts.ChannelStorageModel>>>(ctx,()=> new SendMemoryPipe<IPCValueWrapper<global::Player.Contracts.ChannelStorageModel>>("PPStorageModel"+id, 1048576L, true)));
                    _sendPPInfoModelDisposable=_disposables.AddNew(new SerialTrack());
                    _sendPPInfoModel=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<global::Player.Contracts.ChannelInfoModel>>>(ctx,()=> new SendMemoryPipe<IPCValueWrapper<global::Player.Contracts.ChannelInfoModel>>("PPInfoModel"+id, 1048576L, true)));
                    _sendPPChangePlaybackModelDisposable=_disposables.AddNew(new SerialTrack());
                    _sendPPChangePlaybackModel=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<Ixnotro.Core.Interfaces.PlaybackConfigModelIpc>>>(ctx,()=> new SendMemoryPipe<IPCValueWrapper<Ixnotro.Core.Interfaces.PlaybackConfigModelIpc>>("PPChangePlaybackModel"+id, 1048576L, true)));
                    _sendPPRestartDisposable=_disposables.AddNew(new SerialTrack());
                    _sendPPRestart=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=> new SendMemoryPipe<IPCValueWrapper<bool>>("PPRestart"+id, 1024L, true)));
                    _sendPPShutdownReadyDisposable=_disposables.AddNew(new SerialTrack());
                    _sendPPShutdownReady=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=> new SendMemoryPipe<IPCValueWrapper<bool>>("PPShutdownReady"+id, 1024L, true)));
                    _sendPPRequestInitDisposable=_disposables.AddNew(new SerialTrack());
                    _sendPPRequestInit=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=> new SendMemoryPipe<IPCValueWrapper<bool>>("PPRequestInit"+id, 1024L, true)));
                    _sendPPChannelStateDisposable=_disposables.AddNew(new SerialTrack());
                    _sendPPChannelState=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<global::Player.Contracts.VideoStateModel>>>(ctx,()=> new SendMemoryPipe<IPCValueWrapper<global::Player.Contracts.VideoStateModel>>("PPChannelState"+id, 1048576L, true)));
                    _sendPPSetStartedDisposable=_disposables.AddNew(new SerialTrack());
                    _sendPPSetStarted=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=> new SendMemoryPipe<IPCValueWrapper<bool>>("PPSetStarted"+id, 1024L, true)));
                    _sendPPUserConfiguredDisposable=_disposables.AddNew(new SerialTrack());
                    _sendPPUserConfigured=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=> new SendMemoryPipe<IPCValueWrapper<bool>>("PPUserConfigured"+id, 1024L, true)));
                    _sendPPDoubleClickRequestDisposable=_disposables.AddNew(new SerialTrack());
                    _sendPPDoubleClickRequest=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=> new SendMemoryPipe<IPCValueWrapper<bool>>("PPDoubleClickRequest"+id, 1024L, true)));
                    _sendPPRemoveRequestDisposable=_disposables.AddNew(new SerialTrack());
                    _sendPPRemoveRequest=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=> new SendMemoryPipe<IPCValueWrapper<bool>>("PPRemoveRequest"+id, 1024L, true)));
                    _sendPPRecordingStateDisposable=_disposables.AddNew(new SerialTrack());
                    _sendPPRecordingState=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<Ixnotro.Common.Types.RecordingStatusModel>>>(ctx,()=> new SendMemoryPipe<IPCValueWrapper<Ixnotro.Common.Types.RecordingStatusModel>>("PPRecordingState"+id, 1048576L, true)));
                    _sendPPNewRecordingDisposable=_disposables.AddNew(new SerialTrack());
                    _sendPPNewRecording=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<string>>>(ctx,()=> new SendMemoryPipe<IPCValueWrapper<string>>("PPNewRecording"+id, 20480L, true)));
                    _sendPPRecordingDoneDisposable=_disposables.AddNew(new SerialTrack());
                    _sendPPRecordingDone=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<string>>>(ctx,()=> new SendMemoryPipe<IPCValueWrapper<string>>("PPRecordingDone"+id, 20480L, true)));
                    _sendPPDropRequestDisposable=_disposables.AddNew(new SerialTrack());
                    _sendPPDropRequest=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<string>>>(ctx,()=> new SendMemoryPipe<IPCValueWrapper<string>>("PPDropRequest"+id, 1048576L, true)));
                    _sendPPSetEventsDisposable=_disposables.AddNew(new SerialTrack());
                    _sendPPSetEvents=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.EventModelsCollection>>>(ctx,()=> new SendMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.EventModelsCollection>>("PPSetEvents"+id, 1048576L, true)));
                    _sendPPSetHeatmapDisposable=_disposables.AddNew(new SerialTrack());
                    _sendPPSetHeatmap=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.HeatMapModel>>>(ctx,()=> new SendMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.HeatMapModel>>("PPSetHeatmap"+id, 10485760L, true)));
                    _sendPPSetAnalyticsModelDisposable=_disposables.AddNew(new SerialTrack());
                    _sendPPSetAnalyticsModel=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.AnalyticsModel>>>(ctx,()=> new SendMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.AnalyticsModel>>("PPSetAnalyticsModel"+id, 1048576L, true)));
                    _sendPPSetAnalyticsResetDisposable=_disposables.AddNew(new SerialTrack());
                    _sendPPSetAnalyticsReset=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.ResetModel>>>(ctx,()=> new SendMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.ResetModel>>("PPSetAnalyticsReset"+id, 1048576L, true)));
                    _sendPPSetPresetModelDisposable=_disposables.AddNew(new SerialTrack());
                    _sendPPSetPresetModel=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.AnalyticsInfoModel>>>(ctx,()=> new SendMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.AnalyticsInfoModel>>("PPSetPresetModel"+id, 1048576L, true)));
                    _sendPPVideoArchiveRequestDisposable=_disposables.AddNew(new SerialTrack());
                    _sendPPVideoArchiveRequest=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<System.Guid>>>(ctx,()=> new SendMemoryPipe<IPCValueWrapper<System.Guid>>("PPVideoArchiveRequest"+id, 1024L, true)));
                    _sendPPSetHistogramDisposable=_disposables.AddNew(new SerialTrack());
                    _sendPPSetHistogram=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.HistogramModelData[]>>>(ctx,()=> new SendMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.HistogramModelData[]>>("PPSetHistogram"+id, 2072576L, true)));
                    _sendPPSetSnapshotDisposable=_disposables.AddNew(new SerialTrack());
                    _sendPPSetSnapshot=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.SnapshotInfo>>>(ctx,()=> new SendMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.SnapshotInfo>>("PPSetSnapshot"+id, 20971520L, true)));
                    _sendPPSetTrackMapDisposable=_disposables.AddNew(new SerialTrack());
                    _sendPPSetTrackMap=_disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.SnapshotInfo>>>(ctx,()=> new SendMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.SnapshotInfo>>("PPSetTrackMap"+id, 20971520L, true)));
                    _receivePPChannelStorageConfig=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<ChannelStorageConfigIpc>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<ChannelStorageConfigIpc>>("PPChannelStorageConfig"+id, 1048576L, true, true)));
                   ObservePPChannelStorageConfig= _receivePPChannelStorageConfig.ObservePipe.Select(i=>i.ObserveValue,(e)=>Loggers.LoggerEx.Log(e)).Switch();
                    _receivePPStorageConfig=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<StorageConfigIpc>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<StorageConfigIpc>>("PPStorageConfig"+id, 1048576L, true, true)));
                   ObservePPStorageConfig= _receivePPStorageConfig.ObservePipe.Select(i=>i.ObserveValue,(e)=>Loggers.LoggerEx.Log(e)).Switch();
                    _receivePPCoreRecordingConfig=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<CoreRecordingConfigIpc>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<CoreRecordingConfigIpc>>("PPCoreRecordingConfig"+id, 1048576L, true, true)));
                   ObservePPCoreRecordingConfig= _receivePPCoreRecordingConfig.ObservePipe.Select(i=>i.ObserveValue,(e)=>Loggers.LoggerEx.Log(e)).Switch();
                    _receivePPSetPlaybackConfig=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<Ixnotro.Core.Interfaces.PlaybackConfigModelIpc,Ixnotro.Core.Interfaces.PlaybackConfigModelIpc>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<Ixnotro.Core.Interfaces.PlaybackConfigModelIpc,Ixnotro.Core.Interfaces.PlaybackConfigModelIpc>>("PPSetPlaybackConfig"+id, 1048576L, true, true)));
                   ObservePPSetPlaybackConfig= _receivePPSetPlaybackConfig.ObservePipe.Select(i=>i.ObserveValue,(e)=>Loggers.LoggerEx.Log(e)).Switch();
                    _receivePPSetVideoContext=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<VideoPipeContext>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<VideoPipeContext>>("PPSetVideoContext"+id, 1048576L, true, true)));
                   ObservePPSetVideoContext= _receivePPSetVideoContext.ObservePipe.Select(i=>i.ObserveValue,(e)=>Loggers.LoggerEx.Log(e)).Switch();
                    _receivePPSetUiConfig=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<UiConfigIpc>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<UiConfigIpc>>("PPSetUiConfig"+id, 102400L, true, false)));
                   ObservePPSetUiConfig= _receivePPSetUiConfig.ObservePipe.Select(i=>i.ObserveValue,(e)=>Loggers.LoggerEx.Log(e)).Switch();
                    _receivePPSetMainWindow=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<bool>>("PPSetMainWindow"+id, 1024L, true, false)));
                   ObservePPSetMainWindow= _receivePPSetMainWindow.ObservePipe.Select(i=>i.ObserveValue,(e)=>Loggers.LoggerEx.Log(e)).Switch();
                    _receivePPServerShutdown=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<bool>>("PPServerShutdown"+id, 1024L, true, true)));
                   ObservePPServerShutdown= _receivePPServerShutdown.ObservePipe.Select(i=>i.ObserveValue,(e)=>Loggers.LoggerEx.Log(e)).Switch();
                    _receivePPSetPermission=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<int>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<int>>("PPSetPermission"+id, 1024L, true, true)));
                   ObservePPSetPermission= _receivePPSetPermission.ObservePipe.Select(i=>i.ObserveValue,(e)=>Loggers.LoggerEx.Log(e)).Switch();
                    _receivePPStop=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<bool>>("PPStop"+id, 1024L, true, true)));
                   ObservePPStop= _receivePPStop.ObservePipe.Select(i=>i.ObserveValue,(e)=>Loggers.LoggerEx.Log(e)).Switch();
                    _receivePPDeleteChannel=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<bool>>("PPDeleteChannel"+id, 1024L, true, true)));
                   ObservePPDeleteChannel= _receivePPDeleteChannel.ObservePipe.Select(i=>i.ObserveValue,(e)=>Loggers.LoggerEx.Log(e)).Switch();
                    _receivePPObsRecentTypes=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.EventTypeModels[]>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.EventTypeModels[]>>("PPObsRecentTypes"+id, 1048576L, true, false)));
                   ObservePPObsRecentTypes= _receivePPObsRecentTypes.ObservePipe.Select(i=>i.ObserveValue,(e)=>Loggers.LoggerEx.Log(e)).Switch();
                    _receivePPSetUserId=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<string>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<string>>("PPSetUserId"+id, 1048576L, true, false)));
                   ObservePPSetUserId= _receivePPSetUserId.ObservePipe.Select(i=>i.ObserveValue,(e)=>Loggers.LoggerEx.Log(e)).Switch();
                    _receivePPSetAnalyticsEnabled=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<bool>>("PPSetAnalyticsEnabled"+id, 1024L, true, false)));
                   ObservePPSetAnalyticsEnabled= _receivePPSetAnalyticsEnabled.ObservePipe.Select(i=>i.ObserveValue,(e)=>Loggers.LoggerEx.Log(e)).Switch();
                    _receivePPSetHistogrammDisabled=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<bool>>("PPSetHistogrammDisabled"+id, 1024L, true, false)));
                   ObservePPSetHistogrammDisabled= _receivePPSetHistogrammDisabled.ObservePipe.Select(i=>i.ObserveValue,(e)=>Loggers.LoggerEx.Log(e)).Switch();
                    _receivePPSetIsOnline=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<bool>>("PPSetIsOnline"+id, 1024L, true, false)));
                   ObservePPSetIsOnline= _receivePPSetIsOnline.ObservePipe.Select(i=>i.ObserveValue,(e)=>Loggers.LoggerEx.Log(e)).Switch();
                    _receivePPSetName=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<string>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<string>>("PPSetName"+id, 1048576L, true, false)));
                   ObservePPSetName= _receivePPSetName.ObservePipe.Select(i=>i.ObserveValue,(e)=>Loggers.LoggerEx.Log(e)).Switch();
                    _receivePPSetLocationPermission=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<uint>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<uint>>("PPSetLocationPermission"+id, 1024L, true, false)));
                   ObservePPSetLocationPermission= _receivePPSetLocationPermission.ObservePipe.Select(i=>i.ObserveValue,(e)=>Loggers.LoggerEx.Log(e)).Switch();
                    _receivePPSetUseMetric=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<bool>>("PPSetUseMetric"+id, 1024L, true, false)));
                   ObservePPSetUseMetric= _receivePPSetUseMetric.ObservePipe.Select(i=>i.ObserveValue,(e)=>Loggers.LoggerEx.Log(e)).Switch();
                    _receivePPSetConfigured=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<bool>>("PPSetConfigured"+id, 1024L, true, false)));
                   ObservePPSetConfigured= _receivePPSetConfigured.ObservePipe.Select(i=>i.ObserveValue,(e)=>Loggers.LoggerEx.Log(e)).Switch();
                    _receivePPRequestSnapshot=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<bool>>("PPRequestSnapshot"+id, 1024L, true, true)));
                   ObservePPRequestSnapshot= _receivePPRequestSnapshot.ObservePipe.Select(i=>i.ObserveValue,(e)=>Loggers.LoggerEx.Log(e)).Switch();
                    _receivePPRequestTracMap=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<bool>>("PPRequestTracMap"+id, 1024L, true, true)));
                   ObservePPRequestTracMap= _receivePPRequestTracMap.ObservePipe.Select(i=>i.ObserveValue,(e)=>Loggers.LoggerEx.Log(e)).Switch();
                    _receivePPResetTrackMap=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<bool>>("PPResetTrackMap"+id, 1024L, true, true)));
                   ObservePPResetTrackMap= _receivePPResetTrackMap.ObservePipe.Select(i=>i.ObserveValue,(e)=>Loggers.LoggerEx.Log(e)).Switch();
                    _receivePPRequestChannelSettings=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.ChannelSettingsModel>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.ChannelSettingsModel>>("PPRequestChannelSettings"+id, 1048576L, true, true)));
                   ObservePPRequestChannelSettings= _receivePPRequestChannelSettings.ObservePipe.Select(i=>i.ObserveValue,(e)=>Loggers.LoggerEx.Log(e)).Switch();
                    _receivePPRequestAnalyticsModel=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<bool>>("PPRequestAnalyticsModel"+id, 1024L, true, false)));
                   ObservePPRequestAnalyticsModel= _receivePPRequestAnalyticsModel.ObservePipe.Select(i=>i.ObserveValue,(e)=>Loggers.LoggerEx.Log(e)).Switch();
                    _receivePPReturnAnalyticsModel=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<bool>>("PPReturnAnalyticsModel"+id, 1048576L, true, false)));
                    _receivePPRequestPresetModel=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<bool>>("PPRequestPresetModel"+id, 1024L, true, true)));
                   ObservePPRequestPresetModel= _receivePPRequestPresetModel.ObservePipe.Select(i=>i.ObserveValue,(e)=>Loggers.LoggerEx.Log(e)).Switch();
                    _receivePPReturnPresetModel=_disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx,()=>new ReceiveMemoryPipe<IPCValueWrapper<bool>>("PPReturnPresetModel"+id, 1024L, true, false)));
                var replyPPReturnAnalyticsModelDisposable=_disposables.AddNew(new SerialTrack());
        var subjPPReturnAnalyticsModelRepl=new System.Reactive.Subjects.Subject<IPCValueWrapper<bool>>();
        ObservePPReturnAnalyticsModel=subjPPReturnAnalyticsModelRepl;
        _receivePPReturnAnalyticsModel.ObservePipe.Select(i=>i.ObserveValue,(e)=>Loggers.LoggerEx.Log(e)).Switch()
        .Select(i=>{
            var pipe=new PipeWrapper<SendMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.AnalyticsModel>>>(ctx,()=> new SendMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.AnalyticsModel>>(i.ReturnName, 1048576L, true));
            subjPPReturnAnalyticsModelRepl.OnNext(i);
            return new{i.Value1,repl=pipe};
        },(e)=>Loggers.LoggerEx.Log(e))
         .Select(i=>i.repl.ObserveReady.Take(1).Select(b=>i))
         .Concat().Select(i=>retModel.RetPPReturnAnalyticsModel(i.Value1).Select(r=>new{reply=r,pipe=i.repl}),(e)=>Loggers.LoggerEx.Log(e))
         .Switch()
        .Subscribe((it)=>{
            var track=new CompositeTrack();
            replyPPReturnAnalyticsModelDisposable.Disposable=null;
            replyPPReturnAnalyticsModelDisposable.Disposable=track;
            track.AddNew(it.pipe).Pipe.Send(new IPCValueWrapper<Ixnotro.Common.Models.AnalyticsModel>(it.reply,""));
        },(e)=>Loggers.LoggerEx.Log(e),_disposables);
                var replyPPReturnPresetModelDisposable=_disposables.AddNew(new SerialTrack());
        var subjPPReturnPresetModelRepl=new System.Reactive.Subjects.Subject<IPCValueWrapper<bool>>();
        ObservePPReturnPresetModel=subjPPReturnPresetModelRepl;
        _receivePPReturnPresetModel.ObservePipe.Select(i=>i.ObserveValue,(e)=>Loggers.LoggerEx.Log(e)).Switch()
        .Select(i=>{
            var pipe=new PipeWrapper<SendMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.AnalyticsInfoModel>>>(ctx,()=> new SendMemoryPipe<IPCValueWrapper<Ixnotro.Common.Models.AnalyticsInfoModel>>(i.ReturnName, 1024L, true));
            subjPPReturnPresetModelRepl.OnNext(i);
            return new{i.Value1,repl=pipe};
        },(e)=>Loggers.LoggerEx.Log(e))
         .Select(i=>i.repl.ObserveReady.Take(1).Select(b=>i))
         .Concat().Select(i=>retModel.RetPPReturnPresetModel(i.Value1).Select(r=>new{reply=r,pipe=i.repl}),(e)=>Loggers.LoggerEx.Log(e))
         .Switch()
        .Subscribe((it)=>{
            var track=new CompositeTrack();
            replyPPReturnPresetModelDisposable.Disposable=null;
            replyPPReturnPresetModelDisposable.Disposable=track;
            track.AddNew(it.pipe).Pipe.Send(new IPCValueWrapper<Ixnotro.Common.Models.AnalyticsInfoModel>(it.reply,""));
        },(e)=>Loggers.LoggerEx.Log(e),_disposables);
            ObserveReady=new[]{_receivePPChannelStorageConfig.ObserveReady,_receivePPStorageConfig.ObserveReady,_receivePPCoreRecordingConfig.ObserveReady,_receivePPSetPlaybackConfig.ObserveReady,_receivePPSetVideoContext.ObserveReady,_receivePPSetUiConfig.ObserveReady,_receivePPSetMainWindow.ObserveReady,_receivePPServerShutdown.ObserveReady,_receivePPSetPermission.ObserveReady,_receivePPStop.ObserveReady,_receivePPDeleteChannel.ObserveReady,_receivePPObsRecentTypes.ObserveReady,_receivePPSetUserId.ObserveReady,_receivePPSetAnalyticsEnabled.ObserveReady,_receivePPSetHistogrammDisabled.ObserveReady,_receivePPSetIsOnline.ObserveReady,_receivePPSetName.ObserveReady,_receivePPSetLocationPermission.ObserveReady,_receivePPSetUseMetric.ObserveReady,_receivePPSetConfigured.ObserveReady,_receivePPRequestSnapshot.ObserveReady,_receivePPRequestTracMap.ObserveReady,_receivePPResetTrackMap.ObserveReady,_receivePPRequestChannelSettings.ObserveReady,_receivePPRequestAnalyticsModel.ObserveReady,_receivePPReturnAnalyticsModel.ObserveReady,_receivePPRequestPresetModel.ObserveReady,_receivePPReturnPresetModel.ObserveReady,_sendPPRecordModel.ObserveReady,_sendPPHostAddress.ObserveReady,_sendPPStorageModel.ObserveReady,_sendPPInfoModel.ObserveReady,_sendPPChangePlaybackModel.ObserveReady,_sendPPRestart.ObserveReady,_sendPPShutdownReady.ObserveReady,_sendPPRequestInit.ObserveReady,_sendPPChannelState.ObserveReady,_sendPPSetStarted.ObserveReady,_sendPPUserConfigured.ObserveReady,_sendPPDoubleClickRequest.ObserveReady,_sendPPRemoveRequest.ObserveReady,_sendPPRecordingState.ObserveReady,_sendPPNewRecording.ObserveReady,_sendPPRecordingDone.ObserveReady,_sendPPDropRequest.ObserveReady,_sendPPSetEvents.ObserveReady,_sendPPSetHeatmap.ObserveReady,_sendPPSetAnalyticsModel.ObserveReady,_sendPPSetAnalyticsReset.ObserveReady,_sendPPSetPresetModel.ObserveReady,_sendPPVideoArchiveRequest.ObserveReady,_sendPPSetHistogram.ObserveReady,_sendPPSetSnapshot.ObserveReady,_sendPPSetTrackMap.ObserveReady}.CombineLatest(_=>true);
                }
        private string _id;
                protected override void Dispose(bool disposing){
                    if(!disposing) return;
                    _disposables.Dispose((e)=>Loggers.LoggerEx.Log(e));
                }
    }
}
