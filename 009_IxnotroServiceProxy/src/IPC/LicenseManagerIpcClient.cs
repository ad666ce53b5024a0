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
    /// UI side of the licence pipes opened by LicenseManagerIpcServer: receives the licence state,
    /// sends Activate, RemoveLicense and RequestInit. Built like the generated clients.
    /// </summary>
    public class LicenseManagerIpcClient : DisposableBase
    {
        private readonly IScheduler _ctx;
        private readonly CompositeTrack _disposables = new CompositeTrack();
        private readonly SerialTrack _sendActivateDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<ActivateData>>> _sendActivate;
        private readonly SerialTrack _sendRemoveLicenseDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendRemoveLicense;
        private readonly SerialTrack _sendRequestInitDisposable;
        private readonly PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>> _sendRequestInit;
        private readonly PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<LightLicenseData>>> _receiveLicenseState;
        private string _id;
        public IObservable<IPCValueWrapper<LightLicenseData>> ObserveLicenseState { get; }

        public LicenseManagerIpcClient(IScheduler ctx, string id = "")
        {
            _id = id;
            _ctx = ctx;
            _sendActivateDisposable = _disposables.AddNew(new SerialTrack());
            _sendActivate = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<ActivateData>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<ActivateData>>("Activate" + id, 10240, true)));
            _sendRemoveLicenseDisposable = _disposables.AddNew(new SerialTrack());
            _sendRemoveLicense = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<bool>>("RemoveLicense" + id, 1024, true)));
            _sendRequestInitDisposable = _disposables.AddNew(new SerialTrack());
            _sendRequestInit = _disposables.AddNew(new PipeWrapper<SendMemoryPipe<IPCValueWrapper<bool>>>(ctx, () => new SendMemoryPipe<IPCValueWrapper<bool>>("RequestInit" + id, 1024, true)));
            _receiveLicenseState = _disposables.AddNew(new PipeWrapper<ReceiveMemoryPipe<IPCValueWrapper<LightLicenseData>>>(ctx, () => new ReceiveMemoryPipe<IPCValueWrapper<LightLicenseData>>("LicenseState" + id, 10240, true, false)));
            ObserveLicenseState = _receiveLicenseState.ObservePipe.Select(i => i.ObserveValue, e => e.Log()).Switch();
        }

        public void SendActivate(ActivateData value1)
        {
            _sendActivateDisposable.Disposable = null;
            _sendActivateDisposable.Disposable = _sendActivate.ObservePipe.Take(1).FinallySafe(() => _sendActivateDisposable.Disposable = null, e => e.Log()).Subscribe(it => it.Send(new IPCValueWrapper<ActivateData>(value1)), e => e.Log());
        }

        public void SendRemoveLicense(bool value1)
        {
            _sendRemoveLicenseDisposable.Disposable = null;
            _sendRemoveLicenseDisposable.Disposable = _sendRemoveLicense.ObservePipe.Take(1).FinallySafe(() => _sendRemoveLicenseDisposable.Disposable = null, e => e.Log()).Subscribe(it => it.Send(new IPCValueWrapper<bool>(value1)), e => e.Log());
        }

        public void SendRequestInit(bool value1)
        {
            _sendRequestInitDisposable.Disposable = null;
            _sendRequestInitDisposable.Disposable = _sendRequestInit.ObservePipe.Take(1).FinallySafe(() => _sendRequestInitDisposable.Disposable = null, e => e.Log()).Subscribe(it => it.Send(new IPCValueWrapper<bool>(value1)), e => e.Log());
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposing) return;
            _disposables.Dispose(e => e.Log());
        }
    }
}
