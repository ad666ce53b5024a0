using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsIPC;

namespace Ixnotro.Service.IPC
{
    public class ServiceIpcPingServer : DisposableBase
    {
        private readonly CompositeTrack             _disposables     = new CompositeTrack();
        private readonly IScheduler                 _ctx;
        private readonly SerialTrack                _sendPingDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<Boolean>>>      _sendPing;
        private readonly SerialTrack                _sendServiceReadyDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<Boolean>>>      _sendServiceReady;
        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<Boolean>>>      _receiveRequestServiceReady;
        private String _id;
        public IObservable<IPCValueWrapper<Boolean>> ObserveRequestServiceReady { get; }
        public IObservable<Boolean> ObserveReady { get; }

        public ServiceIpcPingServer ( IScheduler ctx,  String id = ""  ) : base(null)
        {
            _id = id;
            _ctx = ctx;
            _sendPingDisposable = _disposables.AddNew(new SerialTrack());
            _sendPing = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<Boolean>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<Boolean>>("Ping" + id, 1024, false)));
            _sendServiceReadyDisposable = _disposables.AddNew(new SerialTrack());
            _sendServiceReady = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<Boolean>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<Boolean>>("ServiceReady" + id, 1024, false)));
            _receiveRequestServiceReady = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<Boolean>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<Boolean>>("RequestServiceReady" + id, 1024, false, true)));
            ObserveRequestServiceReady = _receiveRequestServiceReady.ObservePipe.Select(i => i.ObserveValue, e => e.Log()).Switch();
            ObserveReady = Observable.CombineLatest(new[]{_receiveRequestServiceReady.ObserveReady,_sendPing.ObserveReady,_sendServiceReady.ObserveReady }).Select(_ => true);
        }
        public void SendPing ( Boolean value1 )
        {
            _sendPingDisposable.Disposable = null;
            _sendPingDisposable.Disposable = _sendPing.ObservePipe.Take(1).FinallySafe(() => _sendPingDisposable.Disposable = null, e => e.Log()).Subscribe(it => it.Send(new IPCValueWrapper<Boolean>(value1)),e => e.Log());
        }
        public void SendServiceReady ( Boolean value1 )
        {
            _sendServiceReadyDisposable.Disposable = null;
            _sendServiceReadyDisposable.Disposable = _sendServiceReady.ObservePipe.Take(1).FinallySafe(() => _sendServiceReadyDisposable.Disposable = null, e => e.Log()).Subscribe(it => it.Send(new IPCValueWrapper<Boolean>(value1)),e => e.Log());
        }

        protected override void Dispose ( Boolean disposing ) => (disposing).IfTrue(() => _disposables.Dispose(e => e.Log()));
    }
}


namespace Ixnotro.Service.IPC
{
    public class ServiceIpcPingClient : DisposableBase
    {
        private readonly CompositeTrack             _disposables     = new CompositeTrack();
        private readonly IScheduler                 _ctx;
        private readonly SerialTrack                _sendRequestServiceReadyDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<Boolean>>>      _sendRequestServiceReady;
        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<Boolean>>>      _receivePing;
        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<Boolean>>>      _receiveServiceReady;
        private String _id;
        public IObservable<IPCValueWrapper<Boolean>> ObservePing { get; }
        public IObservable<IPCValueWrapper<Boolean>> ObserveServiceReady { get; }
        public IObservable<Boolean> ObserveReady { get; }

        public ServiceIpcPingClient ( IScheduler ctx,  String id = ""  ) : base(null)
        {
            _id = id;
            _ctx = ctx;
            _sendRequestServiceReadyDisposable = _disposables.AddNew(new SerialTrack());
            _sendRequestServiceReady = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<Boolean>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<Boolean>>("RequestServiceReady" + id, 1024, true)));
            _receivePing = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<Boolean>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<Boolean>>("Ping" + id, 1024, true, true)));
            _receiveServiceReady = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<Boolean>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<Boolean>>("ServiceReady" + id, 1024, true, true)));
            ObservePing = _receivePing.ObservePipe.Select(i => i.ObserveValue, e => e.Log()).Switch();
            ObserveServiceReady = _receiveServiceReady.ObservePipe.Select(i => i.ObserveValue, e => e.Log()).Switch();
            ObserveReady = Observable.CombineLatest(new[]{_receivePing.ObserveReady,_receiveServiceReady.ObserveReady,_sendRequestServiceReady.ObserveReady }).Select(_ => true);
        }
        public void SendRequestServiceReady ( Boolean value1 )
        {
            _sendRequestServiceReadyDisposable.Disposable = null;
            _sendRequestServiceReadyDisposable.Disposable = _sendRequestServiceReady.ObservePipe.Take(1).FinallySafe(() => _sendRequestServiceReadyDisposable.Disposable = null, e => e.Log()).Subscribe(it => it.Send(new IPCValueWrapper<Boolean>(value1)),e => e.Log());
        }

        protected override void Dispose ( Boolean disposing ) => (disposing).IfTrue(() => _disposables.Dispose(e => e.Log()));
    }
}
