using System;
using System.Reactive.Linq;
using UtilsCommon;

namespace Ixnotro.Player.IPC
{
    
    
    public class ChannelServiceIPCServer : UtilsDisposables.DisposableBase
    {
        
        private readonly System.Reactive.Concurrency.IScheduler _ctx;
        
        private readonly UtilsDisposables.SerialTrack _sendPPChannelStorageConfigDisposable;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Core.Interfaces.ChannelStorageConfigIpc>>> _sendPPChannelStorageConfig;
        
        private readonly UtilsDisposables.SerialTrack _sendPPStorageConfigDisposable;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Core.Interfaces.StorageConfigIpc>>> _sendPPStorageConfig;
        
        private readonly UtilsDisposables.SerialTrack _sendPPCoreRecordingConfigDisposable;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Core.Interfaces.CoreRecordingConfigIpc>>> _sendPPCoreRecordingConfig;
        
        private readonly UtilsDisposables.SerialTrack _sendPPSetPlaybackConfigDisposable;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Core.Interfaces.PlaybackConfigModelIpc, Ixnotro.Core.Interfaces.PlaybackConfigModelIpc>>> _sendPPSetPlaybackConfig;
        
        private readonly UtilsDisposables.SerialTrack _sendPPSetVideoContextDisposable;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.VideoPipeContext>>> _sendPPSetVideoContext;
        
        private readonly UtilsDisposables.SerialTrack _sendPPSetUiConfigDisposable;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Types.UiConfigIpc>>> _sendPPSetUiConfig;
        
        private readonly UtilsDisposables.SerialTrack _sendPPSetMainWindowDisposable;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>> _sendPPSetMainWindow;
        
        private readonly UtilsDisposables.SerialTrack _sendPPServerShutdownDisposable;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>> _sendPPServerShutdown;
        
        private readonly UtilsDisposables.SerialTrack _sendPPSetPermissionDisposable;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<int>>> _sendPPSetPermission;
        
        private readonly UtilsDisposables.SerialTrack _sendPPStopDisposable;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>> _sendPPStop;
        
        private readonly UtilsDisposables.SerialTrack _sendPPDeleteChannelDisposable;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>> _sendPPDeleteChannel;
        
        private readonly UtilsDisposables.SerialTrack _sendPPObsRecentTypesDisposable;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.EventTypeModels[]>>> _sendPPObsRecentTypes;
        
        private readonly UtilsDisposables.SerialTrack _sendPPSetUserIdDisposable;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<string>>> _sendPPSetUserId;
        
        private readonly UtilsDisposables.SerialTrack _sendPPSetAnalyticsEnabledDisposable;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>> _sendPPSetAnalyticsEnabled;
        
        private readonly UtilsDisposables.SerialTrack _sendPPSetHistogrammDisabledDisposable;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>> _sendPPSetHistogrammDisabled;
        
        private readonly UtilsDisposables.SerialTrack _sendPPSetIsOnlineDisposable;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>> _sendPPSetIsOnline;
        
        private readonly UtilsDisposables.SerialTrack _sendPPSetNameDisposable;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<string>>> _sendPPSetName;
        
        private readonly UtilsDisposables.SerialTrack _sendPPSetLocationPermissionDisposable;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<uint>>> _sendPPSetLocationPermission;
        
        private readonly UtilsDisposables.SerialTrack _sendPPSetUseMetricDisposable;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>> _sendPPSetUseMetric;
        
        private readonly UtilsDisposables.SerialTrack _sendPPSetConfiguredDisposable;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>> _sendPPSetConfigured;
        
        private readonly UtilsDisposables.SerialTrack _sendPPRequestSnapshotDisposable;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>> _sendPPRequestSnapshot;
        
        private readonly UtilsDisposables.SerialTrack _sendPPRequestTracMapDisposable;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>> _sendPPRequestTracMap;
        
        private readonly UtilsDisposables.SerialTrack _sendPPResetTrackMapDisposable;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>> _sendPPResetTrackMap;
        
        private readonly UtilsDisposables.SerialTrack _sendPPRequestChannelSettingsDisposable;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.ChannelSettingsModel>>> _sendPPRequestChannelSettings;
        
        private readonly UtilsDisposables.SerialTrack _sendPPRequestAnalyticsModelDisposable;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>> _sendPPRequestAnalyticsModel;
        
        private readonly UtilsDisposables.SerialTrack _sendPPReturnAnalyticsModelDisposable;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>> _sendPPReturnAnalyticsModel;
        
        private UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.AnalyticsModel>>> PPReturnAnalyticsModel_peplyPipe;
        
        private readonly UtilsDisposables.SerialTrack _sendPPRequestPresetModelDisposable;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>> _sendPPRequestPresetModel;
        
        private readonly UtilsDisposables.SerialTrack _sendPPReturnPresetModelDisposable;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>> _sendPPReturnPresetModel;
        
        private UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.AnalyticsInfoModel>>> PPReturnPresetModel_peplyPipe;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<global::Player.Contracts.ChannelRecordingModel>>> _receivePPRecordModel;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<System.Uri, System.Uri>>> _receivePPHostAddress;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<global::Player.Contracts.ChannelStorageModel>>> _receivePPStorageModel;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<global::Player.Contracts.ChannelInfoModel>>> _receivePPInfoModel;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Core.Interfaces.PlaybackConfigModelIpc>>> _receivePPChangePlaybackModel;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>> _receivePPRestart;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>> _receivePPShutdownReady;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>> _receivePPRequestInit;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<global::Player.Contracts.VideoStateModel>>> _receivePPChannelState;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>> _receivePPSetStarted;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>> _receivePPUserConfigured;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>> _receivePPDoubleClickRequest;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>> _receivePPRemoveRequest;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Types.RecordingStatusModel>>> _receivePPRecordingState;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<string>>> _receivePPNewRecording;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<string>>> _receivePPRecordingDone;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<string>>> _receivePPDropRequest;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.EventModelsCollection>>> _receivePPSetEvents;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.HeatMapModel>>> _receivePPSetHeatmap;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.AnalyticsModel>>> _receivePPSetAnalyticsModel;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.ResetModel>>> _receivePPSetAnalyticsReset;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.AnalyticsInfoModel>>> _receivePPSetPresetModel;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<System.Guid>>> _receivePPVideoArchiveRequest;
        
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.HistogramModelData[]>>> _receivePPSetHistogram;
    
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.SnapshotInfo>>> _receivePPSetSnapshot;
    
        private readonly UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.SnapshotInfo>>> _receivePPSetTrackMap;

        private readonly UtilsDisposables.CompositeTrack _disposables = new UtilsDisposables.CompositeTrack();
        
        private string _id;

        public System.IObservable<UtilsIPC.IPCValueWrapper<global::Player.Contracts.ChannelRecordingModel>> ObservePPRecordModel { get; }

        public System.IObservable<UtilsIPC.IPCValueWrapper<System.Uri, System.Uri>> ObservePPHostAddress { get; }

        public System.IObservable<UtilsIPC.IPCValueWrapper<global::Player.Contracts.ChannelStorageModel>> ObservePPStorageModel { get; }

        public System.IObservable<UtilsIPC.IPCValueWrapper<global::Player.Contracts.ChannelInfoModel>> ObservePPInfoModel { get; }

        public System.IObservable<UtilsIPC.IPCValueWrapper<Ixnotro.Core.Interfaces.PlaybackConfigModelIpc>> ObservePPChangePlaybackModel { get; }

        public System.IObservable<UtilsIPC.IPCValueWrapper<bool>> ObservePPRestart { get; }

        public System.IObservable<UtilsIPC.IPCValueWrapper<bool>> ObservePPShutdownReady { get; }

        public System.IObservable<UtilsIPC.IPCValueWrapper<bool>> ObservePPRequestInit { get; }

        public System.IObservable<UtilsIPC.IPCValueWrapper<global::Player.Contracts.VideoStateModel>> ObservePPChannelState { get; }

        public System.IObservable<UtilsIPC.IPCValueWrapper<bool>> ObservePPSetStarted { get; }

        public System.IObservable<UtilsIPC.IPCValueWrapper<bool>> ObservePPUserConfigured { get; }

        public System.IObservable<UtilsIPC.IPCValueWrapper<bool>> ObservePPDoubleClickRequest { get; }

        public System.IObservable<UtilsIPC.IPCValueWrapper<bool>> ObservePPRemoveRequest { get; }

        public System.IObservable<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Types.RecordingStatusModel>> ObservePPRecordingState { get; }

        public System.IObservable<UtilsIPC.IPCValueWrapper<string>> ObservePPNewRecording { get; }

        public System.IObservable<UtilsIPC.IPCValueWrapper<string>> ObservePPRecordingDone { get; }

        public System.IObservable<UtilsIPC.IPCValueWrapper<string>> ObservePPDropRequest { get; }

        public System.IObservable<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.EventModelsCollection>> ObservePPSetEvents { get; }

        public System.IObservable<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.HeatMapModel>> ObservePPSetHeatmap { get; }

        public System.IObservable<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.AnalyticsModel>> ObservePPSetAnalyticsModel { get; }

        public System.IObservable<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.ResetModel>> ObservePPSetAnalyticsReset { get; }

        public System.IObservable<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.AnalyticsInfoModel>> ObservePPSetPresetModel { get; }

        public System.IObservable<UtilsIPC.IPCValueWrapper<System.Guid>> ObservePPVideoArchiveRequest { get; }

        public System.IObservable<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.HistogramModelData[]>> ObservePPSetHistogram { get; }

        public System.IObservable<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.SnapshotInfo>> ObservePPSetSnapshot { get; }

        public System.IObservable<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.SnapshotInfo>> ObservePPSetTrackMap { get; }

        public System.IObservable<bool> ObserveReady { get; }
        
        public ChannelServiceIPCServer(System.Reactive.Concurrency.IScheduler ctx, string id = "") : 
                base(null)
        {
            _id = id;
            this._ctx = ctx;
            this._sendPPChannelStorageConfigDisposable = _disposables.AddNew<UtilsDisposables.SerialTrack>(new UtilsDisposables.SerialTrack());
            this._sendPPChannelStorageConfig = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Core.Interfaces.ChannelStorageConfigIpc>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Core.Interfaces.ChannelStorageConfigIpc>>>(ctx, () => new UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Core.Interfaces.ChannelStorageConfigIpc>>("PPChannelStorageConfig" + id, 1048576U, false)));
            this._sendPPStorageConfigDisposable = _disposables.AddNew<UtilsDisposables.SerialTrack>(new UtilsDisposables.SerialTrack());
            this._sendPPStorageConfig = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Core.Interfaces.StorageConfigIpc>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Core.Interfaces.StorageConfigIpc>>>(ctx, () => new UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Core.Interfaces.StorageConfigIpc>>("PPStorageConfig" + id, 1048576U, false)));
            this._sendPPCoreRecordingConfigDisposable = _disposables.AddNew<UtilsDisposables.SerialTrack>(new UtilsDisposables.SerialTrack());
            this._sendPPCoreRecordingConfig = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Core.Interfaces.CoreRecordingConfigIpc>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Core.Interfaces.CoreRecordingConfigIpc>>>(ctx, () => new UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Core.Interfaces.CoreRecordingConfigIpc>>("PPCoreRecordingConfig" + id, 1048576U, false)));
            this._sendPPSetPlaybackConfigDisposable = _disposables.AddNew<UtilsDisposables.SerialTrack>(new UtilsDisposables.SerialTrack());
            this._sendPPSetPlaybackConfig = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Core.Interfaces.PlaybackConfigModelIpc, Ixnotro.Core.Interfaces.PlaybackConfigModelIpc>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Core.Interfaces.PlaybackConfigModelIpc, Ixnotro.Core.Interfaces.PlaybackConfigModelIpc>>>(ctx, () => new UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Core.Interfaces.PlaybackConfigModelIpc, Ixnotro.Core.Interfaces.PlaybackConfigModelIpc>>("PPSetPlaybackConfig" + id, 1048576U, false)));
            this._sendPPSetVideoContextDisposable = _disposables.AddNew<UtilsDisposables.SerialTrack>(new UtilsDisposables.SerialTrack());
            this._sendPPSetVideoContext = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.VideoPipeContext>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.VideoPipeContext>>>(ctx, () => new UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.VideoPipeContext>>("PPSetVideoContext" + id, 1048576U, false)));
            this._sendPPSetUiConfigDisposable = _disposables.AddNew<UtilsDisposables.SerialTrack>(new UtilsDisposables.SerialTrack());
            this._sendPPSetUiConfig = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Types.UiConfigIpc>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Types.UiConfigIpc>>>(ctx, () => new UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Types.UiConfigIpc>>("PPSetUiConfig" + id, 102400U, false)));
            this._sendPPSetMainWindowDisposable = _disposables.AddNew<UtilsDisposables.SerialTrack>(new UtilsDisposables.SerialTrack());
            this._sendPPSetMainWindow = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>(ctx, () => new UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>("PPSetMainWindow" + id, 1024U, false)));
            this._sendPPServerShutdownDisposable = _disposables.AddNew<UtilsDisposables.SerialTrack>(new UtilsDisposables.SerialTrack());
            this._sendPPServerShutdown = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>(ctx, () => new UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>("PPServerShutdown" + id, 1024U, false)));
            this._sendPPSetPermissionDisposable = _disposables.AddNew<UtilsDisposables.SerialTrack>(new UtilsDisposables.SerialTrack());
            this._sendPPSetPermission = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<int>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<int>>>(ctx, () => new UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<int>>("PPSetPermission" + id, 1024U, false)));
            this._sendPPStopDisposable = _disposables.AddNew<UtilsDisposables.SerialTrack>(new UtilsDisposables.SerialTrack());
            this._sendPPStop = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>(ctx, () => new UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>("PPStop" + id, 1024U, false)));
            this._sendPPDeleteChannelDisposable = _disposables.AddNew<UtilsDisposables.SerialTrack>(new UtilsDisposables.SerialTrack());
            this._sendPPDeleteChannel = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>(ctx, () => new UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>("PPDeleteChannel" + id, 1024U, false)));
            this._sendPPObsRecentTypesDisposable = _disposables.AddNew<UtilsDisposables.SerialTrack>(new UtilsDisposables.SerialTrack());
            this._sendPPObsRecentTypes = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.EventTypeModels[]>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.EventTypeModels[]>>>(ctx, () => new UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.EventTypeModels[]>>("PPObsRecentTypes" + id, 1048576U, false)));
            this._sendPPSetUserIdDisposable = _disposables.AddNew<UtilsDisposables.SerialTrack>(new UtilsDisposables.SerialTrack());
            this._sendPPSetUserId = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<string>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<string>>>(ctx, () => new UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<string>>("PPSetUserId" + id, 1048576U, false)));
            this._sendPPSetAnalyticsEnabledDisposable = _disposables.AddNew<UtilsDisposables.SerialTrack>(new UtilsDisposables.SerialTrack());
            this._sendPPSetAnalyticsEnabled = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>(ctx, () => new UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>("PPSetAnalyticsEnabled" + id, 1024U, false)));
            this._sendPPSetHistogrammDisabledDisposable = _disposables.AddNew<UtilsDisposables.SerialTrack>(new UtilsDisposables.SerialTrack());
            this._sendPPSetHistogrammDisabled = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>(ctx, () => new UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>("PPSetHistogrammDisabled" + id, 1024U, false)));
            this._sendPPSetIsOnlineDisposable = _disposables.AddNew<UtilsDisposables.SerialTrack>(new UtilsDisposables.SerialTrack());
            this._sendPPSetIsOnline = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>(ctx, () => new UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>("PPSetIsOnline" + id, 1024U, false)));
            this._sendPPSetNameDisposable = _disposables.AddNew<UtilsDisposables.SerialTrack>(new UtilsDisposables.SerialTrack());
            this._sendPPSetName = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<string>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<string>>>(ctx, () => new UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<string>>("PPSetName" + id, 1048576U, false)));
            this._sendPPSetLocationPermissionDisposable = _disposables.AddNew<UtilsDisposables.SerialTrack>(new UtilsDisposables.SerialTrack());
            this._sendPPSetLocationPermission = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<uint>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<uint>>>(ctx, () => new UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<uint>>("PPSetLocationPermission" + id, 1024U, false)));
            this._sendPPSetUseMetricDisposable = _disposables.AddNew<UtilsDisposables.SerialTrack>(new UtilsDisposables.SerialTrack());
            this._sendPPSetUseMetric = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>(ctx, () => new UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>("PPSetUseMetric" + id, 1024U, false)));
            this._sendPPSetConfiguredDisposable = _disposables.AddNew<UtilsDisposables.SerialTrack>(new UtilsDisposables.SerialTrack());
            this._sendPPSetConfigured = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>(ctx, () => new UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>("PPSetConfigured" + id, 1024U, false)));
            this._sendPPRequestSnapshotDisposable = _disposables.AddNew<UtilsDisposables.SerialTrack>(new UtilsDisposables.SerialTrack());
            this._sendPPRequestSnapshot = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>(ctx, () => new UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>("PPRequestSnapshot" + id, 1024U, false)));
            this._sendPPRequestTracMapDisposable = _disposables.AddNew<UtilsDisposables.SerialTrack>(new UtilsDisposables.SerialTrack());
            this._sendPPRequestTracMap = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>(ctx, () => new UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>("PPRequestTracMap" + id, 1024U, false)));
            this._sendPPResetTrackMapDisposable = _disposables.AddNew<UtilsDisposables.SerialTrack>(new UtilsDisposables.SerialTrack());
            this._sendPPResetTrackMap = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>(ctx, () => new UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>("PPResetTrackMap" + id, 1024U, false)));
            this._sendPPRequestChannelSettingsDisposable = _disposables.AddNew<UtilsDisposables.SerialTrack>(new UtilsDisposables.SerialTrack());
            this._sendPPRequestChannelSettings = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.ChannelSettingsModel>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.ChannelSettingsModel>>>(ctx, () => new UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.ChannelSettingsModel>>("PPRequestChannelSettings" + id, 1048576U, false)));
            this._sendPPRequestAnalyticsModelDisposable = _disposables.AddNew<UtilsDisposables.SerialTrack>(new UtilsDisposables.SerialTrack());
            this._sendPPRequestAnalyticsModel = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>(ctx, () => new UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>("PPRequestAnalyticsModel" + id, 1024U, false)));
            this._sendPPReturnAnalyticsModelDisposable = _disposables.AddNew<UtilsDisposables.SerialTrack>(new UtilsDisposables.SerialTrack());
            this._sendPPReturnAnalyticsModel = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>(ctx, () => new UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>("PPReturnAnalyticsModel" + id, 1048576U, false)));
            PPReturnAnalyticsModel_peplyPipe = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.AnalyticsModel>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.AnalyticsModel>>>(ctx, () => new UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.AnalyticsModel>>("PPReturnAnalyticsModel_" + id + "_ReplayPipe", 1048576U, false, true)));
            this._sendPPRequestPresetModelDisposable = _disposables.AddNew<UtilsDisposables.SerialTrack>(new UtilsDisposables.SerialTrack());
            this._sendPPRequestPresetModel = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>(ctx, () => new UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>("PPRequestPresetModel" + id, 1024U, false)));
            this._sendPPReturnPresetModelDisposable = _disposables.AddNew<UtilsDisposables.SerialTrack>(new UtilsDisposables.SerialTrack());
            this._sendPPReturnPresetModel = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>(ctx, () => new UtilsIPC.SendMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>("PPReturnPresetModel" + id, 1024U, false)));
            PPReturnPresetModel_peplyPipe = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.AnalyticsInfoModel>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.AnalyticsInfoModel>>>(ctx, () => new UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.AnalyticsInfoModel>>("PPReturnPresetModel_" + id + "_ReplayPipe", 1024U, false, true)));
            this._receivePPRecordModel = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<global::Player.Contracts.ChannelRecordingModel>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<global::Player.Contracts.ChannelRecordingModel>>>(ctx, () => new UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<global::Player.Contracts.ChannelRecordingModel>>("PPRecordModel" + id, 1048576U, false, true)));
            this._receivePPHostAddress = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<System.Uri, System.Uri>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<System.Uri, System.Uri>>>(ctx, () => new UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<System.Uri, System.Uri>>("PPHostAddress" + id, 1048576U, false, true)));
            this._receivePPStorageModel = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<global::Player.Contracts.ChannelStorageModel>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<global::Player.Contracts.ChannelStorageModel>>>(ctx, () => new UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<global::Player.Contracts.ChannelStorageModel>>("PPStorageModel" + id, 1048576U, false, true)));
            this._receivePPInfoModel = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<global::Player.Contracts.ChannelInfoModel>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<global::Player.Contracts.ChannelInfoModel>>>(ctx, () => new UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<global::Player.Contracts.ChannelInfoModel>>("PPInfoModel" + id, 1048576U, false, true)));
            this._receivePPChangePlaybackModel = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Core.Interfaces.PlaybackConfigModelIpc>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Core.Interfaces.PlaybackConfigModelIpc>>>(ctx, () => new UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Core.Interfaces.PlaybackConfigModelIpc>>("PPChangePlaybackModel" + id, 1048576U, false, true)));
            this._receivePPRestart = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>(ctx, () => new UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>("PPRestart" + id, 1024U, false, true)));
            this._receivePPShutdownReady = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>(ctx, () => new UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>("PPShutdownReady" + id, 1024U, false, true)));
            this._receivePPRequestInit = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>(ctx, () => new UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>("PPRequestInit" + id, 1024U, false, true)));
            this._receivePPChannelState = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<global::Player.Contracts.VideoStateModel>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<global::Player.Contracts.VideoStateModel>>>(ctx, () => new UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<global::Player.Contracts.VideoStateModel>>("PPChannelState" + id, 1048576U, false, false)));
            this._receivePPSetStarted = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>(ctx, () => new UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>("PPSetStarted" + id, 1024U, false, false)));
            this._receivePPUserConfigured = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>(ctx, () => new UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>("PPUserConfigured" + id, 1024U, false, true)));
            this._receivePPDoubleClickRequest = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>(ctx, () => new UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>("PPDoubleClickRequest" + id, 1024U, false, true)));
            this._receivePPRemoveRequest = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>>(ctx, () => new UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<bool>>("PPRemoveRequest" + id, 1024U, false, true)));
            this._receivePPRecordingState = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Types.RecordingStatusModel>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Types.RecordingStatusModel>>>(ctx, () => new UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Types.RecordingStatusModel>>("PPRecordingState" + id, 1048576U, false, false)));
            this._receivePPNewRecording = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<string>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<string>>>(ctx, () => new UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<string>>("PPNewRecording" + id, 20480U, false, true)));
            this._receivePPRecordingDone = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<string>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<string>>>(ctx, () => new UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<string>>("PPRecordingDone" + id, 20480U, false, true)));
            this._receivePPDropRequest = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<string>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<string>>>(ctx, () => new UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<string>>("PPDropRequest" + id, 1048576U, false, true)));
            this._receivePPSetEvents = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.EventModelsCollection>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.EventModelsCollection>>>(ctx, () => new UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.EventModelsCollection>>("PPSetEvents" + id, 1048576U, false, true)));
            this._receivePPSetHeatmap = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.HeatMapModel>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.HeatMapModel>>>(ctx, () => new UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.HeatMapModel>>("PPSetHeatmap" + id, 10485760U, false, true)));
            this._receivePPSetAnalyticsModel = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.AnalyticsModel>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.AnalyticsModel>>>(ctx, () => new UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.AnalyticsModel>>("PPSetAnalyticsModel" + id, 1048576U, false, true)));
            this._receivePPSetAnalyticsReset = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.ResetModel>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.ResetModel>>>(ctx, () => new UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.ResetModel>>("PPSetAnalyticsReset" + id, 1048576U, false, true)));
            this._receivePPSetPresetModel = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.AnalyticsInfoModel>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.AnalyticsInfoModel>>>(ctx, () => new UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.AnalyticsInfoModel>>("PPSetPresetModel" + id, 1048576U, false, true)));
            this._receivePPVideoArchiveRequest = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<System.Guid>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<System.Guid>>>(ctx, () => new UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<System.Guid>>("PPVideoArchiveRequest" + id, 1024U, false, true)));
            this._receivePPSetHistogram = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.HistogramModelData[]>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.HistogramModelData[]>>>(ctx, () => new UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.HistogramModelData[]>>("PPSetHistogram" + id, 2072576U, false, true)));
            this._receivePPSetSnapshot = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.SnapshotInfo>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.SnapshotInfo>>>(ctx, () => new UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.SnapshotInfo>>("PPSetSnapshot" + id, 20971520U, false, true)));
            this._receivePPSetTrackMap = _disposables.AddNew<UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.SnapshotInfo>>>>(new UtilsIPC.PipeWrapper<UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.SnapshotInfo>>>(ctx, () => new UtilsIPC.ReceiveMemoryPipe<UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.SnapshotInfo>>("PPSetTrackMap" + id, 20971520U, false, true)));
            ObservePPRecordModel = UtilsDisposables.SafeEx.Select(_receivePPRecordModel.ObservePipe, i => i.ObserveValue, (System.Exception e) => Loggers.LoggerEx.Log(e)).Switch();
            ObservePPHostAddress = UtilsDisposables.SafeEx.Select(_receivePPHostAddress.ObservePipe, i => i.ObserveValue, (System.Exception e) => Loggers.LoggerEx.Log(e)).Switch();
            ObservePPStorageModel = UtilsDisposables.SafeEx.Select(_receivePPStorageModel.ObservePipe, i => i.ObserveValue, (System.Exception e) => Loggers.LoggerEx.Log(e)).Switch();
            ObservePPInfoModel = UtilsDisposables.SafeEx.Select(_receivePPInfoModel.ObservePipe, i => i.ObserveValue, (System.Exception e) => Loggers.LoggerEx.Log(e)).Switch();
            ObservePPChangePlaybackModel = UtilsDisposables.SafeEx.Select(_receivePPChangePlaybackModel.ObservePipe, i => i.ObserveValue, (System.Exception e) => Loggers.LoggerEx.Log(e)).Switch();
            ObservePPRestart = UtilsDisposables.SafeEx.Select(_receivePPRestart.ObservePipe, i => i.ObserveValue, (System.Exception e) => Loggers.LoggerEx.Log(e)).Switch();
            ObservePPShutdownReady = UtilsDisposables.SafeEx.Select(_receivePPShutdownReady.ObservePipe, i => i.ObserveValue, (System.Exception e) => Loggers.LoggerEx.Log(e)).Switch();
            ObservePPRequestInit = UtilsDisposables.SafeEx.Select(_receivePPRequestInit.ObservePipe, i => i.ObserveValue, (System.Exception e) => Loggers.LoggerEx.Log(e)).Switch();
            ObservePPChannelState = UtilsDisposables.SafeEx.Select(_receivePPChannelState.ObservePipe, i => i.ObserveValue, (System.Exception e) => Loggers.LoggerEx.Log(e)).Switch();
            ObservePPSetStarted = UtilsDisposables.SafeEx.Select(_receivePPSetStarted.ObservePipe, i => i.ObserveValue, (System.Exception e) => Loggers.LoggerEx.Log(e)).Switch();
            ObservePPUserConfigured = UtilsDisposables.SafeEx.Select(_receivePPUserConfigured.ObservePipe, i => i.ObserveValue, (System.Exception e) => Loggers.LoggerEx.Log(e)).Switch();
            ObservePPDoubleClickRequest = UtilsDisposables.SafeEx.Select(_receivePPDoubleClickRequest.ObservePipe, i => i.ObserveValue, (System.Exception e) => Loggers.LoggerEx.Log(e)).Switch();
            ObservePPRemoveRequest = UtilsDisposables.SafeEx.Select(_receivePPRemoveRequest.ObservePipe, i => i.ObserveValue, (System.Exception e) => Loggers.LoggerEx.Log(e)).Switch();
            ObservePPRecordingState = UtilsDisposables.SafeEx.Select(_receivePPRecordingState.ObservePipe, i => i.ObserveValue, (System.Exception e) => Loggers.LoggerEx.Log(e)).Switch();
            ObservePPNewRecording = UtilsDisposables.SafeEx.Select(_receivePPNewRecording.ObservePipe, i => i.ObserveValue, (System.Exception e) => Loggers.LoggerEx.Log(e)).Switch();
            ObservePPRecordingDone = UtilsDisposables.SafeEx.Select(_receivePPRecordingDone.ObservePipe, i => i.ObserveValue, (System.Exception e) => Loggers.LoggerEx.Log(e)).Switch();
            ObservePPDropRequest = UtilsDisposables.SafeEx.Select(_receivePPDropRequest.ObservePipe, i => i.ObserveValue, (System.Exception e) => Loggers.LoggerEx.Log(e)).Switch();
            ObservePPSetEvents = UtilsDisposables.SafeEx.Select(_receivePPSetEvents.ObservePipe, i => i.ObserveValue, (System.Exception e) => Loggers.LoggerEx.Log(e)).Switch();
            ObservePPSetHeatmap = UtilsDisposables.SafeEx.Select(_receivePPSetHeatmap.ObservePipe, i => i.ObserveValue, (System.Exception e) => Loggers.LoggerEx.Log(e)).Switch();
            ObservePPSetAnalyticsModel = UtilsDisposables.SafeEx.Select(_receivePPSetAnalyticsModel.ObservePipe, i => i.ObserveValue, (System.Exception e) => Loggers.LoggerEx.Log(e)).Switch();
            ObservePPSetAnalyticsReset = UtilsDisposables.SafeEx.Select(_receivePPSetAnalyticsReset.ObservePipe, i => i.ObserveValue, (System.Exception e) => Loggers.LoggerEx.Log(e)).Switch();
            ObservePPSetPresetModel = UtilsDisposables.SafeEx.Select(_receivePPSetPresetModel.ObservePipe, i => i.ObserveValue, (System.Exception e) => Loggers.LoggerEx.Log(e)).Switch();
            ObservePPVideoArchiveRequest = UtilsDisposables.SafeEx.Select(_receivePPVideoArchiveRequest.ObservePipe, i => i.ObserveValue, (System.Exception e) => Loggers.LoggerEx.Log(e)).Switch();
            ObservePPSetHistogram = UtilsDisposables.SafeEx.Select(_receivePPSetHistogram.ObservePipe, i => i.ObserveValue, (System.Exception e) => Loggers.LoggerEx.Log(e)).Switch();
            ObservePPSetSnapshot = UtilsDisposables.SafeEx.Select(_receivePPSetSnapshot.ObservePipe, i => i.ObserveValue, (System.Exception e) => Loggers.LoggerEx.Log(e)).Switch();
            ObservePPSetTrackMap = UtilsDisposables.SafeEx.Select(_receivePPSetTrackMap.ObservePipe, i => i.ObserveValue, (System.Exception e) => Loggers.LoggerEx.Log(e)).Switch();
            ObserveReady = System.Reactive.Linq.Observable.CombineLatest(
                new System.IObservable<bool>[] 
                {
                    this._receivePPRecordModel.ObserveReady,
                    this._receivePPHostAddress.ObserveReady,
                    this._receivePPStorageModel.ObserveReady,
                    this._receivePPInfoModel.ObserveReady,
                    this._receivePPChangePlaybackModel.ObserveReady,
                    this._receivePPRestart.ObserveReady,
                    this._receivePPShutdownReady.ObserveReady,
                    this._receivePPRequestInit.ObserveReady,
                    this._receivePPChannelState.ObserveReady,
                    this._receivePPSetStarted.ObserveReady,
                    this._receivePPUserConfigured.ObserveReady,
                    this._receivePPDoubleClickRequest.ObserveReady,
                    this._receivePPRemoveRequest.ObserveReady,
                    this._receivePPRecordingState.ObserveReady,
                    this._receivePPNewRecording.ObserveReady,
                    this._receivePPRecordingDone.ObserveReady,
                    this._receivePPDropRequest.ObserveReady,
                    this._receivePPSetEvents.ObserveReady,
                    this._receivePPSetHeatmap.ObserveReady,
                    this._receivePPSetAnalyticsModel.ObserveReady,
                    this._receivePPSetAnalyticsReset.ObserveReady,
                    this._receivePPSetPresetModel.ObserveReady,
                    this._receivePPVideoArchiveRequest.ObserveReady,
                    this._receivePPSetHistogram.ObserveReady,
                    this._receivePPSetSnapshot.ObserveReady,
                    this._receivePPSetTrackMap.ObserveReady,
                    this._sendPPChannelStorageConfig.ObserveReady,
                    this._sendPPStorageConfig.ObserveReady,
                    this._sendPPCoreRecordingConfig.ObserveReady,
                    this._sendPPSetPlaybackConfig.ObserveReady,
                    this._sendPPSetVideoContext.ObserveReady,
                    this._sendPPSetUiConfig.ObserveReady,
                    this._sendPPSetMainWindow.ObserveReady,
                    this._sendPPServerShutdown.ObserveReady,
                    this._sendPPSetPermission.ObserveReady,
                    this._sendPPStop.ObserveReady,
                    this._sendPPDeleteChannel.ObserveReady,
                    this._sendPPObsRecentTypes.ObserveReady,
                    this._sendPPSetUserId.ObserveReady,
                    this._sendPPSetAnalyticsEnabled.ObserveReady,
                    this._sendPPSetHistogrammDisabled.ObserveReady,
                    this._sendPPSetIsOnline.ObserveReady,
                    this._sendPPSetName.ObserveReady,
                    this._sendPPSetLocationPermission.ObserveReady,
                    this._sendPPSetUseMetric.ObserveReady,
                    this._sendPPSetConfigured.ObserveReady,
                    this._sendPPRequestSnapshot.ObserveReady,
                    this._sendPPRequestTracMap.ObserveReady,
                    this._sendPPResetTrackMap.ObserveReady,
                    this._sendPPRequestChannelSettings.ObserveReady,
                    this._sendPPRequestAnalyticsModel.ObserveReady,
                    this._sendPPReturnAnalyticsModel.ObserveReady,
                    this._sendPPRequestPresetModel.ObserveReady,
                    this._sendPPReturnPresetModel.ObserveReady,
                }, _ => true);
        }
        
        public void SendPPChannelStorageConfig(Ixnotro.Core.Interfaces.ChannelStorageConfigIpc value1)
        {
            _sendPPChannelStorageConfigDisposable.Disposable = null;
            _sendPPChannelStorageConfigDisposable.Disposable = (_sendPPChannelStorageConfig.ObservePipe.Take(1).FinallySafe(()=>_sendPPChannelStorageConfigDisposable.Disposable = null, (Exception e) => Loggers.LoggerEx.Log(e))).Subscribe(it => it.Send(new UtilsIPC.IPCValueWrapper<Ixnotro.Core.Interfaces.ChannelStorageConfigIpc>(value1, "")),
                (Exception e) => {Loggers.LoggerEx.Log(e);});
        }
        
        public void SendPPStorageConfig(Ixnotro.Core.Interfaces.StorageConfigIpc value1)
        {
            _sendPPStorageConfigDisposable.Disposable = null;
            _sendPPStorageConfigDisposable.Disposable = (_sendPPStorageConfig.ObservePipe.Take(1).FinallySafe(()=>_sendPPStorageConfigDisposable.Disposable = null, (Exception e) => Loggers.LoggerEx.Log(e))).Subscribe(it => it.Send(new UtilsIPC.IPCValueWrapper<Ixnotro.Core.Interfaces.StorageConfigIpc>(value1, "")),
                (Exception e) => {Loggers.LoggerEx.Log(e);});
        }
        
        public void SendPPCoreRecordingConfig(Ixnotro.Core.Interfaces.CoreRecordingConfigIpc value1)
        {
            _sendPPCoreRecordingConfigDisposable.Disposable = null;
            _sendPPCoreRecordingConfigDisposable.Disposable = (_sendPPCoreRecordingConfig.ObservePipe.Take(1).FinallySafe(()=>_sendPPCoreRecordingConfigDisposable.Disposable = null, (Exception e) => Loggers.LoggerEx.Log(e))).Subscribe(it => it.Send(new UtilsIPC.IPCValueWrapper<Ixnotro.Core.Interfaces.CoreRecordingConfigIpc>(value1, "")),
                (Exception e) => {Loggers.LoggerEx.Log(e);});
        }
        
        public void SendPPSetPlaybackConfig(Ixnotro.Core.Interfaces.PlaybackConfigModelIpc value1, Ixnotro.Core.Interfaces.PlaybackConfigModelIpc value2)
        {
            _sendPPSetPlaybackConfigDisposable.Disposable = null;
            _sendPPSetPlaybackConfigDisposable.Disposable = (_sendPPSetPlaybackConfig.ObservePipe.Take(1).FinallySafe(()=>_sendPPSetPlaybackConfigDisposable.Disposable = null, (Exception e) => Loggers.LoggerEx.Log(e))).Subscribe(it => it.Send(new UtilsIPC.IPCValueWrapper<Ixnotro.Core.Interfaces.PlaybackConfigModelIpc, Ixnotro.Core.Interfaces.PlaybackConfigModelIpc>(value1, value2, "")),
                (Exception e) => {Loggers.LoggerEx.Log(e);});
        }
        
        public void SendPPSetVideoContext(Ixnotro.Common.Models.VideoPipeContext value1)
        {
            _sendPPSetVideoContextDisposable.Disposable = null;
            _sendPPSetVideoContextDisposable.Disposable = (_sendPPSetVideoContext.ObservePipe.Take(1).FinallySafe(()=>_sendPPSetVideoContextDisposable.Disposable = null, (Exception e) => Loggers.LoggerEx.Log(e))).Subscribe(it => it.Send(new UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.VideoPipeContext>(value1, "")),
                (Exception e) => {Loggers.LoggerEx.Log(e);});
        }
        
        public void SendPPSetUiConfig(Ixnotro.Common.Types.UiConfigIpc value1)
        {
            _sendPPSetUiConfigDisposable.Disposable = null;
            _sendPPSetUiConfigDisposable.Disposable = (_sendPPSetUiConfig.ObservePipe.Take(1).FinallySafe(()=>_sendPPSetUiConfigDisposable.Disposable = null, (Exception e) => Loggers.LoggerEx.Log(e))).Subscribe(it => it.Send(new UtilsIPC.IPCValueWrapper<Ixnotro.Common.Types.UiConfigIpc>(value1, "")),
                (Exception e) => {Loggers.LoggerEx.Log(e);});
        }
        
        public void SendPPSetMainWindow(bool value1)
        {
            _sendPPSetMainWindowDisposable.Disposable = null;
            _sendPPSetMainWindowDisposable.Disposable = (_sendPPSetMainWindow.ObservePipe.Take(1).FinallySafe(()=>_sendPPSetMainWindowDisposable.Disposable = null, (Exception e) => Loggers.LoggerEx.Log(e))).Subscribe(it => it.Send(new UtilsIPC.IPCValueWrapper<bool>(value1, "")),
                (Exception e) => {Loggers.LoggerEx.Log(e);});
        }
        
        public void SendPPServerShutdown(bool value1)
        {
            _sendPPServerShutdownDisposable.Disposable = null;
            _sendPPServerShutdownDisposable.Disposable = (_sendPPServerShutdown.ObservePipe.Take(1).FinallySafe(()=>_sendPPServerShutdownDisposable.Disposable = null, (Exception e) => Loggers.LoggerEx.Log(e))).Subscribe(it => it.Send(new UtilsIPC.IPCValueWrapper<bool>(value1, "")),
                (Exception e) => {Loggers.LoggerEx.Log(e);});
        }
        
        public void SendPPSetPermission(int value1)
        {
            _sendPPSetPermissionDisposable.Disposable = null;
            _sendPPSetPermissionDisposable.Disposable = (_sendPPSetPermission.ObservePipe.Take(1).FinallySafe(()=>_sendPPSetPermissionDisposable.Disposable = null, (Exception e) => Loggers.LoggerEx.Log(e))).Subscribe(it => it.Send(new UtilsIPC.IPCValueWrapper<int>(value1, "")),
                (Exception e) => {Loggers.LoggerEx.Log(e);});
        }
        
        public void SendPPStop(bool value1)
        {
            _sendPPStopDisposable.Disposable = null;
            _sendPPStopDisposable.Disposable = (_sendPPStop.ObservePipe.Take(1).FinallySafe(()=>_sendPPStopDisposable.Disposable = null, (Exception e) => Loggers.LoggerEx.Log(e))).Subscribe(it => it.Send(new UtilsIPC.IPCValueWrapper<bool>(value1, "")),
                (Exception e) => {Loggers.LoggerEx.Log(e);});
        }
        
        public void SendPPDeleteChannel(bool value1)
        {
            _sendPPDeleteChannelDisposable.Disposable = null;
            _sendPPDeleteChannelDisposable.Disposable = (_sendPPDeleteChannel.ObservePipe.Take(1).FinallySafe(()=>_sendPPDeleteChannelDisposable.Disposable = null, (Exception e) => Loggers.LoggerEx.Log(e))).Subscribe(it => it.Send(new UtilsIPC.IPCValueWrapper<bool>(value1, "")),
                (Exception e) => {Loggers.LoggerEx.Log(e);});
        }
        
        public void SendPPObsRecentTypes(Ixnotro.Common.Models.EventTypeModels[] value1)
        {
            _sendPPObsRecentTypesDisposable.Disposable = null;
            _sendPPObsRecentTypesDisposable.Disposable = (_sendPPObsRecentTypes.ObservePipe.Take(1).FinallySafe(()=>_sendPPObsRecentTypesDisposable.Disposable = null, (Exception e) => Loggers.LoggerEx.Log(e))).Subscribe(it => it.Send(new UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.EventTypeModels[]>(value1, "")),
                (Exception e) => {Loggers.LoggerEx.Log(e);});
        }
        
        public void SendPPSetUserId(string value1)
        {
            _sendPPSetUserIdDisposable.Disposable = null;
            _sendPPSetUserIdDisposable.Disposable = (_sendPPSetUserId.ObservePipe.Take(1).FinallySafe(()=>_sendPPSetUserIdDisposable.Disposable = null, (Exception e) => Loggers.LoggerEx.Log(e))).Subscribe(it => it.Send(new UtilsIPC.IPCValueWrapper<string>(value1, "")),
                (Exception e) => {Loggers.LoggerEx.Log(e);});
        }
        
        public void SendPPSetAnalyticsEnabled(bool value1)
        {
            _sendPPSetAnalyticsEnabledDisposable.Disposable = null;
            _sendPPSetAnalyticsEnabledDisposable.Disposable = (_sendPPSetAnalyticsEnabled.ObservePipe.Take(1).FinallySafe(()=>_sendPPSetAnalyticsEnabledDisposable.Disposable = null, (Exception e) => Loggers.LoggerEx.Log(e))).Subscribe(it => it.Send(new UtilsIPC.IPCValueWrapper<bool>(value1, "")),
                (Exception e) => {Loggers.LoggerEx.Log(e);});
        }
        
        public void SendPPSetHistogrammDisabled(bool value1)
        {
            _sendPPSetHistogrammDisabledDisposable.Disposable = null;
            _sendPPSetHistogrammDisabledDisposable.Disposable = (_sendPPSetHistogrammDisabled.ObservePipe.Take(1).FinallySafe(()=>_sendPPSetHistogrammDisabledDisposable.Disposable = null, (Exception e) => Loggers.LoggerEx.Log(e))).Subscribe(it => it.Send(new UtilsIPC.IPCValueWrapper<bool>(value1, "")),
                (Exception e) => {Loggers.LoggerEx.Log(e);});
        }
        
        public void SendPPSetIsOnline(bool value1)
        {
            _sendPPSetIsOnlineDisposable.Disposable = null;
            _sendPPSetIsOnlineDisposable.Disposable = (_sendPPSetIsOnline.ObservePipe.Take(1).FinallySafe(()=>_sendPPSetIsOnlineDisposable.Disposable = null, (Exception e) => Loggers.LoggerEx.Log(e))).Subscribe(it => it.Send(new UtilsIPC.IPCValueWrapper<bool>(value1, "")),
                (Exception e) => {Loggers.LoggerEx.Log(e);});
        }
        
        public void SendPPSetName(string value1)
        {
            _sendPPSetNameDisposable.Disposable = null;
            _sendPPSetNameDisposable.Disposable = (_sendPPSetName.ObservePipe.Take(1).FinallySafe(()=>_sendPPSetNameDisposable.Disposable = null, (Exception e) => Loggers.LoggerEx.Log(e))).Subscribe(it => it.Send(new UtilsIPC.IPCValueWrapper<string>(value1, "")),
                (Exception e) => {Loggers.LoggerEx.Log(e);});
        }
        
        public void SendPPSetLocationPermission(uint value1)
        {
            _sendPPSetLocationPermissionDisposable.Disposable = null;
            _sendPPSetLocationPermissionDisposable.Disposable = (_sendPPSetLocationPermission.ObservePipe.Take(1).FinallySafe(()=>_sendPPSetLocationPermissionDisposable.Disposable = null, (Exception e) => Loggers.LoggerEx.Log(e))).Subscribe(it => it.Send(new UtilsIPC.IPCValueWrapper<uint>(value1, "")),
                (Exception e) => {Loggers.LoggerEx.Log(e);});
        }
        
        public void SendPPSetUseMetric(bool value1)
        {
            _sendPPSetUseMetricDisposable.Disposable = null;
            _sendPPSetUseMetricDisposable.Disposable = (_sendPPSetUseMetric.ObservePipe.Take(1).FinallySafe(()=>_sendPPSetUseMetricDisposable.Disposable = null, (Exception e) => Loggers.LoggerEx.Log(e))).Subscribe(it => it.Send(new UtilsIPC.IPCValueWrapper<bool>(value1, "")),
                (Exception e) => {Loggers.LoggerEx.Log(e);});
        }
        
        public void SendPPSetConfigured(bool value1)
        {
            _sendPPSetConfiguredDisposable.Disposable = null;
            _sendPPSetConfiguredDisposable.Disposable = (_sendPPSetConfigured.ObservePipe.Take(1).FinallySafe(()=>_sendPPSetConfiguredDisposable.Disposable = null, (Exception e) => Loggers.LoggerEx.Log(e))).Subscribe(it => it.Send(new UtilsIPC.IPCValueWrapper<bool>(value1, "")),
                (Exception e) => {Loggers.LoggerEx.Log(e);});
        }
        
        public void SendPPRequestSnapshot(bool value1)
        {
            _sendPPRequestSnapshotDisposable.Disposable = null;
            _sendPPRequestSnapshotDisposable.Disposable = (_sendPPRequestSnapshot.ObservePipe.Take(1).FinallySafe(()=>_sendPPRequestSnapshotDisposable.Disposable = null, (Exception e) => Loggers.LoggerEx.Log(e))).Subscribe(it => it.Send(new UtilsIPC.IPCValueWrapper<bool>(value1, "")),
                (Exception e) => {Loggers.LoggerEx.Log(e);});
        }
        
        public void SendPPRequestTracMap(bool value1)
        {
            _sendPPRequestTracMapDisposable.Disposable = null;
            _sendPPRequestTracMapDisposable.Disposable = (_sendPPRequestTracMap.ObservePipe.Take(1).FinallySafe(()=>_sendPPRequestTracMapDisposable.Disposable = null, (Exception e) => Loggers.LoggerEx.Log(e))).Subscribe(it => it.Send(new UtilsIPC.IPCValueWrapper<bool>(value1, "")),
                (Exception e) => {Loggers.LoggerEx.Log(e);});
        }
        
        public void SendPPResetTrackMap(bool value1)
        {
            _sendPPResetTrackMapDisposable.Disposable = null;
            _sendPPResetTrackMapDisposable.Disposable = (_sendPPResetTrackMap.ObservePipe.Take(1).FinallySafe(()=>_sendPPResetTrackMapDisposable.Disposable = null, (Exception e) => Loggers.LoggerEx.Log(e))).Subscribe(it => it.Send(new UtilsIPC.IPCValueWrapper<bool>(value1, "")),
                (Exception e) => {Loggers.LoggerEx.Log(e);});
        }
        
        public void SendPPRequestChannelSettings(Ixnotro.Common.Models.ChannelSettingsModel value1)
        {
            _sendPPRequestChannelSettingsDisposable.Disposable = null;
            _sendPPRequestChannelSettingsDisposable.Disposable = (_sendPPRequestChannelSettings.ObservePipe.Take(1).FinallySafe(()=>_sendPPRequestChannelSettingsDisposable.Disposable = null, (Exception e) => Loggers.LoggerEx.Log(e))).Subscribe(it => it.Send(new UtilsIPC.IPCValueWrapper<Ixnotro.Common.Models.ChannelSettingsModel>(value1, "")),
                (Exception e) => {Loggers.LoggerEx.Log(e);});
        }
        
        public void SendPPRequestAnalyticsModel(bool value1)
        {
            _sendPPRequestAnalyticsModelDisposable.Disposable = null;
            _sendPPRequestAnalyticsModelDisposable.Disposable = (_sendPPRequestAnalyticsModel.ObservePipe.Take(1).FinallySafe(()=>_sendPPRequestAnalyticsModelDisposable.Disposable = null, (Exception e) => Loggers.LoggerEx.Log(e))).Subscribe(it => it.Send(new UtilsIPC.IPCValueWrapper<bool>(value1, "")),
                (Exception e) => {Loggers.LoggerEx.Log(e);});
        }
        
        public System.IObservable<Ixnotro.Common.Models.AnalyticsModel> SendPPReturnAnalyticsModel(bool value1)
        {
            var id = "PPReturnAnalyticsModel_" + _id + "_ReplayPipe";
            var disp = new UtilsDisposables.CompositeTrack();
            _sendPPReturnAnalyticsModelDisposable.Disposable = null; _sendPPReturnAnalyticsModelDisposable.Disposable = disp;
            var retSubj = new System.Reactive.Subjects.Subject<Ixnotro.Common.Models.AnalyticsModel>();
            var replPipe = PPReturnAnalyticsModel_peplyPipe;
            // The request names the reply pipe and goes out once that pipe listens; the player
            // answers on that name and the first answer goes to the caller.
            UtilsDisposables.SafeEx.Subscribe(_sendPPReturnAnalyticsModel.ObservePipe.Take(1).Zip(replPipe.ObservePipe.Take(1), (it, repl) => (it, repl)), p => {
                disp.AddNew(p.repl.ObserveValue.Take(1).Select(v => v.Value1).Subscribe(retSubj));
                p.it.Send(new UtilsIPC.IPCValueWrapper<bool>(value1, id, ""));
            }, (Exception e) => Loggers.LoggerEx.Log(e), disp);
            return retSubj;
        }
        
        public void SendPPRequestPresetModel(bool value1)
        {
            _sendPPRequestPresetModelDisposable.Disposable = null;
            _sendPPRequestPresetModelDisposable.Disposable = (_sendPPRequestPresetModel.ObservePipe.Take(1).FinallySafe(()=>_sendPPRequestPresetModelDisposable.Disposable = null, (Exception e) => Loggers.LoggerEx.Log(e))).Subscribe(it => it.Send(new UtilsIPC.IPCValueWrapper<bool>(value1, "")),
                (Exception e) => {Loggers.LoggerEx.Log(e);});
        }
        
        public System.IObservable<Ixnotro.Common.Models.AnalyticsInfoModel> SendPPReturnPresetModel(bool value1)
        {
            var id = "PPReturnPresetModel_" + _id + "_ReplayPipe";
            var disp = new UtilsDisposables.CompositeTrack();
            _sendPPReturnPresetModelDisposable.Disposable = null; _sendPPReturnPresetModelDisposable.Disposable = disp;
            var retSubj = new System.Reactive.Subjects.Subject<Ixnotro.Common.Models.AnalyticsInfoModel>();
            var replPipe = PPReturnPresetModel_peplyPipe;
            // The request names the reply pipe and goes out once that pipe listens; the player
            // answers on that name and the first answer goes to the caller.
            UtilsDisposables.SafeEx.Subscribe(_sendPPReturnPresetModel.ObservePipe.Take(1).Zip(replPipe.ObservePipe.Take(1), (it, repl) => (it, repl)), p => {
                disp.AddNew(p.repl.ObserveValue.Take(1).Select(v => v.Value1).Subscribe(retSubj));
                p.it.Send(new UtilsIPC.IPCValueWrapper<bool>(value1, id, ""));
            }, (Exception e) => Loggers.LoggerEx.Log(e), disp);
            return retSubj;
        }
        
        protected override void Dispose(bool disposing)
        {
            if (!disposing) return;
            _disposables.Dispose(e => Loggers.LoggerEx.Log(e));
        }
    }
}
