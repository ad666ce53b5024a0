using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using UtilsCommon;
using UtilsDisposables;
using UtilsIPC;
using NotificationService.Contract;
using Loggers;

namespace NotifyService.IPC
{
    public class NotifyIPCServer: DisposableBase 
    {
        private readonly IScheduler _ctx;
        private readonly SerialTrack _sendServiceNotificationsDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<NotifyModel[]>>> _sendServiceNotifications;
        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receiveRequestInitialInfo;
        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<string>>> _receiveRemoveNotification;
        public IObservable<IPCValueWrapper<bool>> ObserveRequestInitialInfo { get;  }
        public IObservable<IPCValueWrapper<string>> ObserveRemoveNotification { get;  }
        public IObservable<bool> ObserveReady { get;  }
        private string _id;

        private readonly CompositeTrack _disposables = new CompositeTrack();
        public NotifyIPCServer(IScheduler ctx, string id = "")
        {
            _id = id;
            _ctx = ctx;
            _sendServiceNotificationsDisposable = _disposables.AddNew(new SerialTrack());
            _sendServiceNotifications = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<NotifyModel[]>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<NotifyModel[]>>("ServiceNotifications" + id, 1048576, false)));
            _receiveRequestInitialInfo = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<bool>>("RequestInitialInfo" + id, 1024, false, true)));
            _receiveRemoveNotification = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<string>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<string>>("RemoveNotification" + id, 10240, false, true)));
            ObserveRequestInitialInfo = _receiveRequestInitialInfo.ObservePipe.Select(i => i.ObserveValue, e => e.Log()).Switch();
            ObserveRemoveNotification = _receiveRemoveNotification.ObservePipe.Select(i => i.ObserveValue, e => e.Log()).Switch();
            ObserveReady = Observable.CombineLatest(new[] { _receiveRequestInitialInfo.ObserveReady, _receiveRemoveNotification.ObserveReady, _sendServiceNotifications.ObserveReady }).Select(_ => true);
        }

        public void SendServiceNotifications(NotifyModel[] value1)
        {
            _sendServiceNotificationsDisposable.Disposable = null;
            _sendServiceNotificationsDisposable.Disposable = _sendServiceNotifications.ObservePipe.Take(1)
            .FinallySafe(() => _sendServiceNotificationsDisposable.Disposable = null, e => e.Log())
            .Subscribe(it => {it.Send(new IPCValueWrapper<NotifyModel[]>(value1));},e => e.Log());
        }


        protected override void Dispose(bool disposing)
        {
            if (!disposing) return;
            _disposables.Dispose(e => e.Log());
        }
    }
}

namespace NotifyService.IPC
{
    public class NotifyIPCClient: DisposableBase 
    {
        private readonly IScheduler _ctx;
        private readonly SerialTrack _sendRequestInitialInfoDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendRequestInitialInfo;
        private readonly SerialTrack _sendRemoveNotificationDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<string>>> _sendRemoveNotification;
        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<NotifyModel[]>>> _receiveServiceNotifications;
        public IObservable<IPCValueWrapper<NotifyModel[]>> ObserveServiceNotifications { get;  }
        public IObservable<bool> ObserveReady { get;  }
        private string _id;

        private readonly CompositeTrack _disposables = new CompositeTrack();
        public NotifyIPCClient(IScheduler ctx, string id = "")
        {
            _id = id;
            _ctx = ctx;
            _sendRequestInitialInfoDisposable = _disposables.AddNew(new SerialTrack());
            _sendRequestInitialInfo = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<bool>>("RequestInitialInfo" + id, 1024, true)));
            _sendRemoveNotificationDisposable = _disposables.AddNew(new SerialTrack());
            _sendRemoveNotification = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<string>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<string>>("RemoveNotification" + id, 10240, true)));
            _receiveServiceNotifications = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<NotifyModel[]>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<NotifyModel[]>>("ServiceNotifications" + id, 1048576, true, true)));
            ObserveServiceNotifications = _receiveServiceNotifications.ObservePipe.Select(i => i.ObserveValue, e => e.Log()).Switch();
            ObserveReady = Observable.CombineLatest(new[] { _receiveServiceNotifications.ObserveReady, _sendRequestInitialInfo.ObserveReady, _sendRemoveNotification.ObserveReady }).Select(_ => true);
        }

        public void SendRequestInitialInfo(bool value1)
        {
            _sendRequestInitialInfoDisposable.Disposable = null;
            _sendRequestInitialInfoDisposable.Disposable = _sendRequestInitialInfo.ObservePipe.Take(1)
            .FinallySafe(() => _sendRequestInitialInfoDisposable.Disposable = null, e => e.Log())
            .Subscribe(it => {it.Send(new IPCValueWrapper<bool>(value1));},e => e.Log());
        }

        public void SendRemoveNotification(string value1)
        {
            _sendRemoveNotificationDisposable.Disposable = null;
            _sendRemoveNotificationDisposable.Disposable = _sendRemoveNotification.ObservePipe.Take(1)
            .FinallySafe(() => _sendRemoveNotificationDisposable.Disposable = null, e => e.Log())
            .Subscribe(it => {it.Send(new IPCValueWrapper<string>(value1));},e => e.Log());
        }


        protected override void Dispose(bool disposing)
        {
            if (!disposing) return;
            _disposables.Dispose(e => e.Log());
        }
    }
}
