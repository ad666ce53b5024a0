/*
 * Joins the licence file to the IPC server for one brand. File state is relayed into a replayed
 * subject, activate and remove requests from IPC clients are written back to the file, and the
 * current state is sent to clients over IPC. Because the file manager publishes only after the
 * watcher reloads, a write made here reaches clients through the file, not directly.
 */
using Ixnotro.Common.Configs;
using Ixnotro.Common.Utils;
using Ixnotro.Service.IPC;
using ValvoNia.Interfaces;
using ValvoNia.Interfaces.Types;
using Loggers;
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.Serialization.Json;
using System.Text;
using UtilsCommon;
using UtilsDisposables;
using UtilsIPC;


namespace Ixnotro.Light.ValvoNia
{
    public class LicenseServiceManager : DisposableBase, ILicenseManager, IServiceLicense
    {
        private readonly LicenseFileManager _licFileManager;

        private readonly LicenseManagerIpcServer _ipcServer;

        public IObservable<LightLicense> ObserveLicenseState => _subjLicenseState;

        private readonly ISubject<LightLicense> _subjLicenseState = new ReplaySubject<LightLicense>(1);
        private readonly CompositeTrack _disposables = new CompositeTrack();

        public LicenseServiceManager(int brandId)
        {
            Loggers.LoggerEx.LogDebug1("Start license manager.");

            _licFileManager = _disposables.AddNew(new LicenseFileManager());

            // The same event loop drives the IPC server and the state sends below, so outgoing
            // messages run on its thread.
            var ctx = new EventLoopScheduler();

            _ipcServer = _disposables.AddNew(new LicenseManagerIpcServer(ctx, brandId.ToString()));

            _licFileManager.ObserveLicenseState.Subscribe(i =>
            {
                Loggers.LoggerEx.LogDebug1($"License state: is null  {i == null} user = {i?.UserName} logged = {i?.Logged}");
                _subjLicenseState.OnNext(i);
            }, e => e.Log(), _disposables);

            _ipcServer.ObserveActivate.Select(i => i.Value1)
                .Subscribe(Activate, e => e.Log(), _disposables);

            _ipcServer.ObserveRemoveLicense.Select(i => i.Value1)
                .Subscribe(_ => RemoveLicense(), e => e.Log(), _disposables);

            // CombineLatest sends nothing until both a state and an init request have arrived.
            // After that, each new state or each new init request resends the latest state. For
            // example, an init request that comes before the file loads waits for the first state,
            // and then one send follows.
            _subjLicenseState

                .CombineLatest(_ipcServer.ObserveRequestInit.Select(i => Unit.Default), (l, _) => l)
                .ObserveOnSafe(ctx)
                .Subscribe((lic) =>
                     {
                         Loggers.LoggerEx.LogDebug1($"lic: is logged = {lic.Logged}");
                         _ipcServer.SendLicenseState(lic.Convert());
                     },
                e => e.Log(), _disposables);

        }

        public void Activate(ActivateData model)
        {
            Loggers.LoggerEx.LogDebug1("Ativate: user=" + model.Name);
            // Stores only id, name, email and status; the password carried in ActivateData is not
            // written.
            _licFileManager.SetLicenseData(model.UserId, model.Name, model.Email, model.Status);
        }

        public void RemoveLicense()
        {
            Loggers.LoggerEx.LogDebug1("Remove license.");
            _licFileManager.SetLicenseData(null, null, null, LicenseLightStates.NotLogged);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.Dispose(e => e.Log());
            }
        }

        public void RequestInit()
        {
        }
    }
}
