using System;
using UtilsDisposables;
using UtilsIPC;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using UtilsCommon;
using Loggers;
namespace Notify.Service.IPC
{
    public class NotificationIPCServer : DisposableBase
    {
        readonly IScheduler _ctx;
        
        readonly SerialTrack _sendStopServiceDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendStopService;
        
        readonly CompositeTrack _disposables = new CompositeTrack();
        string _id;
        
        
        public IObservable<bool> ObserveReady { get; }

        public NotificationIPCServer(IScheduler ctx
                    , string id = "")
        {
            _id = id;
            _ctx = ctx;
            
            _sendStopServiceDisposable = _disposables.AddNew(new SerialTrack());
            _sendStopService = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<bool>>("StopService" + id, 1024, false))); 
                        
            ObserveReady = new[]
                {
                    _sendStopService.ObserveReady, 
                }
                .CombineLatest()
                .Select(_ => true);
        }
        
        
        public void SendStopService(bool value1)
        {
            _sendStopServiceDisposable.Disposable = null;
            _sendStopServiceDisposable.Disposable = _sendStopService.ObservePipe.Take(1).FinallySafe(() => _sendStopServiceDisposable.Disposable = null, e => LoggerEx.Log(e)).Subscribe(it => it.Send(new IPCValueWrapper<bool>(value1, "")), e => LoggerEx.Log(e));
        }
        
        

        protected override void Dispose(bool disposing)
        {
            if (!disposing) return;
            
            _disposables.Dispose(e => LoggerEx.Log(e));
        }

    }

    public class NotificationIPCClient : DisposableBase
    {
        readonly IScheduler _ctx;
        
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receiveStopService;
        
        readonly CompositeTrack _disposables = new CompositeTrack();
        string _id;
        
        
        public IObservable<IPCValueWrapper<bool>> ObserveStopService { get; }
        
        public IObservable<bool> ObserveReady { get; }

        public NotificationIPCClient(IScheduler ctx
                    , string id = "")
        {
            _id = id;
            _ctx = ctx;
            
            _receiveStopService = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<bool>>("StopService" + id, 1024, true, true))); 
                        
            ObserveStopService = SafeEx.Select(_receiveStopService.ObservePipe, i => i.ObserveValue, e => LoggerEx.Log(e)).Switch();
            ObserveReady = new[]
                {
                    _receiveStopService.ObserveReady, 
                }
                .CombineLatest()
                .Select(_ => true);
                        
        }
        

        protected override void Dispose(bool disposing)
        {
            if (!disposing) return;
            
            _disposables.Dispose(e => LoggerEx.Log(e));
        }

    }

    public class NotificationIconIPCServer : DisposableBase
    {
        readonly IScheduler _ctx;
        
        readonly SerialTrack _sendUiGoingToCloseDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendUiGoingToClose;
        
        readonly SerialTrack _sendRemoveNotifyIconDisposable;
        readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendRemoveNotifyIcon;
        
        readonly CompositeTrack _disposables = new CompositeTrack();
        string _id;
        
        
        public IObservable<bool> ObserveReady { get; }

        public NotificationIconIPCServer(IScheduler ctx
                    , string id = "")
        {
            _id = id;
            _ctx = ctx;
            
            _sendUiGoingToCloseDisposable = _disposables.AddNew(new SerialTrack());
            _sendUiGoingToClose = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<bool>>("UiGoingToClose" + id, 1024, false))); 
            _sendRemoveNotifyIconDisposable = _disposables.AddNew(new SerialTrack());
            _sendRemoveNotifyIcon = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<bool>>("RemoveNotifyIcon" + id, 1024, false))); 
                        
            ObserveReady = new[]
                {
                    _sendUiGoingToClose.ObserveReady,
                    _sendRemoveNotifyIcon.ObserveReady, 
                }
                .CombineLatest()
                .Select(_ => true);
        }
        
        
        public void SendUiGoingToClose(bool value1)
        {
            _sendUiGoingToCloseDisposable.Disposable = null;
            _sendUiGoingToCloseDisposable.Disposable = _sendUiGoingToClose.ObservePipe.Take(1).FinallySafe(() => _sendUiGoingToCloseDisposable.Disposable = null, e => LoggerEx.Log(e)).Subscribe(it => it.Send(new IPCValueWrapper<bool>(value1, "")), e => LoggerEx.Log(e));
        }
        public void SendRemoveNotifyIcon(bool value1)
        {
            _sendRemoveNotifyIconDisposable.Disposable = null;
            _sendRemoveNotifyIconDisposable.Disposable = _sendRemoveNotifyIcon.ObservePipe.Take(1).FinallySafe(() => _sendRemoveNotifyIconDisposable.Disposable = null, e => LoggerEx.Log(e)).Subscribe(it => it.Send(new IPCValueWrapper<bool>(value1, "")), e => LoggerEx.Log(e));
        }
        
        

        protected override void Dispose(bool disposing)
        {
            if (!disposing) return;
            
            _disposables.Dispose(e => LoggerEx.Log(e));
        }

    }

    public class NotificationIconIPCClient : DisposableBase
    {
        readonly IScheduler _ctx;
        
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receiveUiGoingToClose;
        readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receiveRemoveNotifyIcon;
        
        readonly CompositeTrack _disposables = new CompositeTrack();
        string _id;
        
        
        public IObservable<IPCValueWrapper<bool>> ObserveUiGoingToClose { get; }
        public IObservable<IPCValueWrapper<bool>> ObserveRemoveNotifyIcon { get; }
        
        public IObservable<bool> ObserveReady { get; }

        public NotificationIconIPCClient(IScheduler ctx
                    , string id = "")
        {
            _id = id;
            _ctx = ctx;
            
            _receiveUiGoingToClose = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<bool>>("UiGoingToClose" + id, 1024, true, true))); 
            _receiveRemoveNotifyIcon = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<bool>>("RemoveNotifyIcon" + id, 1024, true, true))); 
                        
            ObserveUiGoingToClose = SafeEx.Select(_receiveUiGoingToClose.ObservePipe, i => i.ObserveValue, e => LoggerEx.Log(e)).Switch();
            ObserveRemoveNotifyIcon = SafeEx.Select(_receiveRemoveNotifyIcon.ObservePipe, i => i.ObserveValue, e => LoggerEx.Log(e)).Switch();
            ObserveReady = new[]
                {
                    _receiveUiGoingToClose.ObserveReady,
                    _receiveRemoveNotifyIcon.ObserveReady, 
                }
                .CombineLatest()
                .Select(_ => true);
                        
        }
        

        protected override void Dispose(bool disposing)
        {
            if (!disposing) return;
            
            _disposables.Dispose(e => LoggerEx.Log(e));
        }

    }
}
