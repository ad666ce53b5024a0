using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using ValvoNia.Interfaces.Types;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsIPC;

namespace Ixnotro.Service.IPC
{
    /// <summary>
    /// Service side of the licence pipes: sends the licence state, receives Activate, RemoveLicense
    /// and RequestInit from LicenseManagerIpcClient. Built like the generated servers.
    /// </summary>
    public class LicenseManagerIpcServer : DisposableBase
    {
        private readonly IScheduler _ctx;
        private readonly CompositeTrack _disposables = new CompositeTrack();
        private readonly SerialTrack _sendLicenseStateDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<LightLicenseData>>> _sendLicenseState;
        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<ActivateData>>> _receiveActivate;
        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receiveRemoveLicense;
        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>> _receiveRequestInit;
        private string _id;
        public IObservable<IPCValueWrapper<ActivateData>> ObserveActivate { get; }
        public IObservable<IPCValueWrapper<bool>> ObserveRemoveLicense { get; }
        public IObservable<IPCValueWrapper<bool>> ObserveRequestInit { get; }

        public LicenseManagerIpcServer(IScheduler ctx, string id = "")
        {
            _id = id;
            _ctx = ctx;
            _sendLicenseStateDisposable = _disposables.AddNew(new SerialTrack());
            _sendLicenseState = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<LightLicenseData>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<LightLicenseData>>("LicenseState" + id, 10240, false)));
            _receiveActivate = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<ActivateData>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<ActivateData>>("Activate" + id, 10240, false, true)));
            _receiveRemoveLicense = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<bool>>("RemoveLicense" + id, 1024, false, true)));
            _receiveRequestInit = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<bool>>("RequestInit" + id, 1024, false, true)));
            ObserveActivate = _receiveActivate.ObservePipe.Select(i => i.ObserveValue, e => e.Log()).Switch();
            ObserveRemoveLicense = _receiveRemoveLicense.ObservePipe.Select(i => i.ObserveValue, e => e.Log()).Switch();
            ObserveRequestInit = _receiveRequestInit.ObservePipe.Select(i => i.ObserveValue, e => e.Log()).Switch();
        }

        public void SendLicenseState(LightLicenseData value1)
        {
            _sendLicenseStateDisposable.Disposable = null;
            _sendLicenseStateDisposable.Disposable = _sendLicenseState.ObservePipe.Take(1).FinallySafe(() => _sendLicenseStateDisposable.Disposable = null, e => e.Log()).Subscribe(it => it.Send(new IPCValueWrapper<LightLicenseData>(value1)), e => e.Log());
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposing) return;
            _disposables.Dispose(e => e.Log());
        }
    }
}
