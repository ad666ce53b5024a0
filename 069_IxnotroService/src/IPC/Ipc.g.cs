using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Ixnotro.Common.Types;
using Player.Interfaces;
using UtilsDisposables;
using static Loggers.LoggerEx;
using static Loggers.Logger;
using UtilsCommon;
using UtilsIPC;

namespace Ixnotro.Service.IPC
{
    // automatically generated, do not modify

    /// <summary>
    /// Represents the server-like side of the memory pipe connection to ipc client
    /// </summary>
    public class ServiceIPCServer : DisposableBase
    {
        private readonly IObservable<IPCValueWrapper<bool>> _observeRequestUiPassword;
        private readonly IObservable<IPCValueWrapper<bool>> _observeRequestLocationPermissions;

        private string _id;
        private readonly System.Reactive.Concurrency.IScheduler _ctx;

        private readonly SerialTrack _sendUiPasswordDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<uint>>> _sendUiPassword;

        private readonly SerialTrack _sendLocationPermissionsDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<uint>>> _sendLocationPermissions;

        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receiveRequestUiPassword;
        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receiveRequestLocationPermissions;

        public IObservable<IPCValueWrapper<bool>> ObserveRequestUiPassword => _observeRequestUiPassword;

        public IObservable<IPCValueWrapper<bool>> ObserveRequestLocationPermissions => _observeRequestLocationPermissions;

        public IObservable<bool> ObserveReady { get; }

        private readonly CompositeTrack _disposables = new CompositeTrack();
        public ServiceIPCServer(System.Reactive.Concurrency.IScheduler ctx, string id = "")
        {
            _id = id;
            _ctx = ctx;

            _sendUiPasswordDisposable = _disposables.AddNew(new SerialTrack());
            _sendUiPassword = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<uint>>>(ctx,
                () => new SendMemoryPipe<IPCValueWrapper<uint>>("UiPassword" + id, 1024, false)));
            _sendLocationPermissionsDisposable = _disposables.AddNew(new SerialTrack());
            _sendLocationPermissions = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<uint>>>(ctx,
                () => new SendMemoryPipe<IPCValueWrapper<uint>>("LocationPermissions" + id, 1024, false)));

            _receiveRequestUiPassword = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx,
                () => new ReceiveMemoryPipe<IPCValueWrapper<bool>>("RequestUiPassword" + id, 1024, false, true)));
            _receiveRequestLocationPermissions = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx,
                () => new ReceiveMemoryPipe<IPCValueWrapper<bool>>("RequestLocationPermissions" + id, 1024, false, true)));

            _observeRequestUiPassword = SafeEx.Select(_receiveRequestUiPassword.ObservePipe,
                    i => i.ObserveValue,
                    e => Log(e))
                .Switch();

            _observeRequestLocationPermissions = SafeEx.Select(_receiveRequestLocationPermissions.ObservePipe,
                    i => i.ObserveValue,
                    e => Log(e))
                .Switch();

            this.ObserveReady = Observable.CombineLatest(_receiveRequestUiPassword.ObserveReady,
                    _receiveRequestLocationPermissions.ObserveReady,
                    _sendUiPassword.ObserveReady,
                    _sendLocationPermissions.ObserveReady)
                .Select(_ => true);
        }

        public void SendUiPassword(uint value1)
        {
            _sendUiPasswordDisposable.Disposable = null;

            _sendUiPasswordDisposable.Disposable = _sendUiPassword.ObservePipe
                .Take(1)
                .FinallySafe(() => { _sendUiPasswordDisposable.Disposable = null; }, e => Log(e))
                .Subscribe(it =>
                {
                    it.Send(new IPCValueWrapper<uint>(value1, ""));
                }, e => Log(e));
        }

        public void SendLocationPermissions(uint value1)
        {
            _sendLocationPermissionsDisposable.Disposable = null;

            _sendLocationPermissionsDisposable.Disposable = _sendLocationPermissions.ObservePipe
                .Take(1)
                .FinallySafe(() => { _sendLocationPermissionsDisposable.Disposable = null; }, e => Log(e))
                .Subscribe(it =>
                {
                    it.Send(new IPCValueWrapper<uint>(value1, ""));
                }, e => Log(e));
        }


        protected override void Dispose(bool disposing)
        {
            if (!disposing) return;
            ((DisposableBase)this._disposables).Dispose(e => { Log(e); });
        }
    }

    /// <summary>
    /// Represents the client side of the memory pipe connection to ipc server
    /// </summary>
    public class ServiceIPCClient : DisposableBase
    {
        private readonly IObservable<IPCValueWrapper<uint>> _observeUiPassword;
        private readonly IObservable<IPCValueWrapper<uint>> _observeLocationPermissions;

        private string _id;
        private readonly System.Reactive.Concurrency.IScheduler _ctx;

        private readonly SerialTrack _sendRequestUiPasswordDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendRequestUiPassword;

        private readonly SerialTrack _sendRequestLocationPermissionsDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendRequestLocationPermissions;

        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<uint>>> _receiveUiPassword;
        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<uint>>> _receiveLocationPermissions;

        public IObservable<IPCValueWrapper<uint>> ObserveUiPassword => _observeUiPassword;

        public IObservable<IPCValueWrapper<uint>> ObserveLocationPermissions => _observeLocationPermissions;

        public IObservable<bool> ObserveReady { get; }

        private readonly CompositeTrack _disposables = new CompositeTrack();
        public ServiceIPCClient(System.Reactive.Concurrency.IScheduler ctx, string id = "")
        {
            _id = id;
            _ctx = ctx;

            _sendRequestUiPasswordDisposable = _disposables.AddNew(new SerialTrack());
            _sendRequestUiPassword = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx,
                () => new SendMemoryPipe<IPCValueWrapper<bool>>("RequestUiPassword" + id, 1024, true)));
            _sendRequestLocationPermissionsDisposable = _disposables.AddNew(new SerialTrack());
            _sendRequestLocationPermissions = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx,
                () => new SendMemoryPipe<IPCValueWrapper<bool>>("RequestLocationPermissions" + id, 1024, true)));

            _receiveUiPassword = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<uint>>>(ctx,
                () => new ReceiveMemoryPipe<IPCValueWrapper<uint>>("UiPassword" + id, 1024, true, true)));
            _receiveLocationPermissions = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<uint>>>(ctx,
                () => new ReceiveMemoryPipe<IPCValueWrapper<uint>>("LocationPermissions" + id, 1024, true, false)));

            _observeUiPassword = SafeEx.Select(_receiveUiPassword.ObservePipe,
                    i => i.ObserveValue,
                    e => Log(e))
                .Switch();

            _observeLocationPermissions = SafeEx.Select(_receiveLocationPermissions.ObservePipe,
                    i => i.ObserveValue,
                    e => Log(e))
                .Switch();

            this.ObserveReady = Observable.CombineLatest(_receiveUiPassword.ObserveReady,
                    _receiveLocationPermissions.ObserveReady,
                    _sendRequestUiPassword.ObserveReady,
                    _sendRequestLocationPermissions.ObserveReady)
                .Select(_ => true);
        }

        public void SendRequestUiPassword(bool value1)
        {
            _sendRequestUiPasswordDisposable.Disposable = null;

            _sendRequestUiPasswordDisposable.Disposable = _sendRequestUiPassword.ObservePipe
                .Take(1)
                .FinallySafe(() => { _sendRequestUiPasswordDisposable.Disposable = null; }, e => Log(e))
                .Subscribe(it =>
                {
                    it.Send(new IPCValueWrapper<bool>(value1, ""));
                }, e => Log(e));
        }

        public void SendRequestLocationPermissions(bool value1)
        {
            _sendRequestLocationPermissionsDisposable.Disposable = null;

            _sendRequestLocationPermissionsDisposable.Disposable = _sendRequestLocationPermissions.ObservePipe
                .Take(1)
                .FinallySafe(() => { _sendRequestLocationPermissionsDisposable.Disposable = null; }, e => Log(e))
                .Subscribe(it =>
                {
                    it.Send(new IPCValueWrapper<bool>(value1, ""));
                }, e => Log(e));
        }


        protected override void Dispose(bool disposing)
        {
            if (!disposing) return;
            ((DisposableBase)this._disposables).Dispose(e => { Log(e); });
        }
    }
}
namespace Ixnotro.Service.IPC {
    // automatically generated, do not modify

    /// <summary>
    /// Holds the handlers the ipc server uses to answer requests
    /// </summary>
    public class EngineIPCServerModel
    {
        public Func<bool, IObservable<GlobalConfigIpc>> RetGetGlobalConfig { get; }

        public EngineIPCServerModel(
            Func<bool, IObservable<GlobalConfigIpc>> retGetGlobalConfig
        ) {
            this.RetGetGlobalConfig = retGetGlobalConfig;
        }
    }
}
