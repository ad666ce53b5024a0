/*
 * Exposes license management through an IPC client. License-state messages from the client are
 * unwrapped, converted to LightLicense and republished, and the command methods forward activate,
 * remove and init requests to the client through the supplied scheduler. The client and the state
 * subscription are released together on disposal.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ixnotro.Service.IPC;
using UtilsDisposables;
using ValvoNia.Interfaces;
using ValvoNia.Interfaces.Types;
using Loggers;
using UtilsCommon;
using UtilsIPC;

namespace Ixnotro.Service.Proxy
{
    public class LicenseManagerProxy: DisposableBase, ILicenseManager
    {
        private readonly IScheduler _ctx;
        public IObservable<LightLicense> ObserveLicenseState => _subjLicenseState;
        /// <summary>
        /// Replays only the latest state, so a subscriber that arrives after a state was received
        /// gets it at once.
        /// </summary>
        private readonly ISubject<LightLicense> _subjLicenseState = new ReplaySubject<LightLicense>(1);
        private readonly CompositeTrack _disposables = new CompositeTrack();
        private readonly LicenseManagerIpcClient _ipcClient;

        public LicenseManagerProxy(IScheduler ctx, int brandId)
        {
            _ctx = ctx;
            _ipcClient = _disposables.AddNew(new LicenseManagerIpcClient(ctx, brandId.ToString()));

            // Registering the subscription in _disposables ends it together with the IPC client on
            // disposal.
            _ipcClient.ObserveLicenseState
                .Select(i => i.Value1, e => e.Log())
                .Select(i => i.Convert(), e => e.Log())
                .Subscribe(
                    _subjLicenseState.OnNext, 
                    e => e.Log(),
                    _disposables);
        }

        public void Activate(ActivateData model)
        {
            _ctx.Invoke(() => _ipcClient.SendActivate(model), e => e.Log());
        }

        public void RemoveLicense()
        {
            _ctx.Invoke(() => _ipcClient.SendRemoveLicense(true), e => e.Log());
        }

        public void RequestInit()
        {
            _ctx.Invoke(() => _ipcClient.SendRequestInit(true), e => e.Log());
        }

        protected override void Dispose(bool disposing)
        {
            // The finalizer path skips cleanup, so the tracked objects are released only by
            // explicit disposal.
            if (!disposing)
                return;
            _disposables.Dispose(e => e.Log());
        }
    }
}
