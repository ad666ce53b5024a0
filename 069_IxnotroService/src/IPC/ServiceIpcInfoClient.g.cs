namespace Ixnotro.Service.IPC
{
    using System;
    using System.Linq;
    using System.Reactive.Linq;
    using UtilsIPC;
    using UtilsDisposables;
    using System.Reactive.Concurrency;
    using System.Reactive;
    using Ixnotro.Service.Contract;
    using Loggers;
    using UtilsCommon;
    using Ixnotro.Common.Models
    ;
    public class ServiceIpcInfoClient : DisposableBase
    {
        public IObservable<IPCValueWrapper<ChannelStateInf[]>> ObserveCollectionInoChanged { get; }
        public IObservable<IPCValueWrapper<uint>> ObserveInfoLocationPermissions { get; }
        public IObservable<IPCValueWrapper<bool>> ObserveIsUiPassword { get; }
        public IObservable<IPCValueWrapper<bool>> ObserveInfoPing { get; }
        public IObservable<IPCValueWrapper<bool>> ObserveInfoIsOnline { get; }
        public IObservable<bool> ObserveReady { get; }
        
        private readonly CompositeTrack _disposables = new CompositeTrack();
        private readonly IScheduler _ctx;
        private readonly SerialTrack _sendAskChangesDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>> > _sendAskChanges;
        private readonly SerialTrack _sendInfoRequestSettingsDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<InfoSettingsRequest>> > _sendInfoRequestSettings;
        private readonly SerialTrack _sendAskPermissionsDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>> > _sendAskPermissions;
        private string _id;
        
        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<ChannelStateInf[]>> > _receiveCollectionInoChanged;
        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<uint>> > _receiveInfoLocationPermissions;
        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>> > _receiveIsUiPassword;
        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>> > _receiveInfoPing;
        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>> > _receiveInfoIsOnline;
            public ServiceIpcInfoClient(IScheduler ctx, string id = "") : base(null)
            {
                _id = id; 
                _ctx = ctx;
                _sendAskChangesDisposable = this._disposables.AddNew(new SerialTrack());
                _sendAskChanges = this._disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>> >(ctx,
                                () => new SendMemoryPipe<IPCValueWrapper<bool> >("AskChanges"+id, 1024, true)
                            ));
                _sendInfoRequestSettingsDisposable = this._disposables.AddNew(new SerialTrack());
                _sendInfoRequestSettings = this._disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<InfoSettingsRequest>> >(ctx,
                                () => new SendMemoryPipe<IPCValueWrapper<InfoSettingsRequest> >("InfoRequestSettings"+id, 1048576, true)
                            ));
                _sendAskPermissionsDisposable = this._disposables.AddNew(new SerialTrack());
                _sendAskPermissions = this._disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>> >(ctx,
                                () => new SendMemoryPipe<IPCValueWrapper<bool> >("AskPermissions"+id, 1024, true)
                            ));
                
                _receiveCollectionInoChanged = this._disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<ChannelStateInf[]>> >(ctx,
                                () => new  ReceiveMemoryPipe<IPCValueWrapper<ChannelStateInf[]>>("CollectionInoChanged"+id, 2097152, true, false)
                            ));
                
                _receiveInfoLocationPermissions = this._disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<uint>> >(ctx,
                                () => new  ReceiveMemoryPipe<IPCValueWrapper<uint>>("InfoLocationPermissions"+id, 1024, true, false)
                            ));
                
                _receiveIsUiPassword = this._disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>> >(ctx,
                                () => new  ReceiveMemoryPipe<IPCValueWrapper<bool>>("IsUiPassword"+id, 1024, true, false)
                            ));
                
                _receiveInfoPing = this._disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>> >(ctx,
                                () => new  ReceiveMemoryPipe<IPCValueWrapper<bool>>("InfoPing"+id, 1024, true, true)
                            ));
                
                _receiveInfoIsOnline = this._disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>> >(ctx,
                                () => new  ReceiveMemoryPipe<IPCValueWrapper<bool>>("InfoIsOnline"+id, 1024, true, true)
                            ));
                ObserveCollectionInoChanged = _receiveCollectionInoChanged.ObservePipe.Select(i => i.ObserveValue, e  => LoggerEx.Log(e)).Switch(); 
                ObserveInfoLocationPermissions = _receiveInfoLocationPermissions.ObservePipe.Select(i => i.ObserveValue, e  => LoggerEx.Log(e)).Switch(); 
                ObserveIsUiPassword = _receiveIsUiPassword.ObservePipe.Select(i => i.ObserveValue, e  => LoggerEx.Log(e)).Switch(); 
                ObserveInfoPing = _receiveInfoPing.ObservePipe.Select(i => i.ObserveValue, e  => LoggerEx.Log(e)).Switch(); 
                ObserveInfoIsOnline = _receiveInfoIsOnline.ObservePipe.Select(i => i.ObserveValue, e  => LoggerEx.Log(e)).Switch(); 
                ObserveReady = Observable.CombineLatest(
                _receiveCollectionInoChanged.ObserveReady, _receiveInfoLocationPermissions.ObserveReady, _receiveIsUiPassword.ObserveReady, _receiveInfoPing.ObserveReady, _receiveInfoIsOnline.ObserveReady, _sendAskChanges.ObserveReady, _sendInfoRequestSettings.ObserveReady, _sendAskPermissions.ObserveReady)
                    .Select(_ => true);
            
            }

            public void SendAskChanges(bool value1)
            {
                _sendAskChangesDisposable.Disposable = null;
                _sendAskChangesDisposable.Disposable = _sendAskChanges.ObservePipe
                        .Take(1)
                        .FinallySafe(() => _sendAskChangesDisposable.Disposable = null,  e => LoggerEx.Log(e))
                        .Subscribe(it =>
                        {
                            it.Send(new IPCValueWrapper<bool>(value1));
                        }, e => LoggerEx.Log(e));
            }
            public void SendInfoRequestSettings(InfoSettingsRequest value1)
            {
                _sendInfoRequestSettingsDisposable.Disposable = null;
                _sendInfoRequestSettingsDisposable.Disposable = _sendInfoRequestSettings.ObservePipe
                        .Take(1)
                        .FinallySafe(() => _sendInfoRequestSettingsDisposable.Disposable = null,  e => LoggerEx.Log(e))
                        .Subscribe(it =>
                        {
                            it.Send(new IPCValueWrapper<InfoSettingsRequest>(value1));
                        }, e => LoggerEx.Log(e));
            }
            public void SendAskPermissions(bool value1)
            {
                _sendAskPermissionsDisposable.Disposable = null;
                _sendAskPermissionsDisposable.Disposable = _sendAskPermissions.ObservePipe
                        .Take(1)
                        .FinallySafe(() => _sendAskPermissionsDisposable.Disposable = null,  e => LoggerEx.Log(e))
                        .Subscribe(it =>
                        {
                            it.Send(new IPCValueWrapper<bool>(value1));
                        }, e => LoggerEx.Log(e));
            }
            

        protected override void Dispose(bool disposing)
        {
            if(!disposing) return;
            _disposables.Dispose(e  => LoggerEx.Log(e));
        }
    }
}
