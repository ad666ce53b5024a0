/*
 * Two proxies for the background service. PingProxy reports service health from two sources: the
 * Windows service controller status, watched from construction, and a ping client started by Run,
 * whose last ping time is checked every five seconds. IxnotroServiceProxy builds the notification
 * proxy, the engine proxy and a service IPC client, hands the first two out, and forwards UI
 * password and location-permission requests and replies. Each proxy holds what it creates in a
 * CompositeTrack and releases it on managed disposal.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Ixnotro.Core.Interfaces;
using System.Timers;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Service.IPC;
using Loggers;
using ServiceTool;
using UtilsCommon;
using UtilsDisposables;
using UtilsIPC;

namespace Ixnotro.Service.Proxy
{
    public class PingProxy : DisposableBase
    {
        private readonly int _brandId;
        private ServiceIpcPingClient _client;
        private readonly IScheduler _ctx;

        public IObservable<Unit> ObserveServiceReady => _subjReady;
        public IObservable<ServiceStates> ObserveLorvetiaLorvetiaServiceState => _subjLorvetiaServiceState;
        public IObservable<ServiceStates> ObserveWindowsServiceState => _subjWindowsServiceState;

        /// <summary>
        /// Plain Subject: a subscriber gets only ping-based states emitted after it subscribes,
        /// unlike the two ReplaySubject(1) streams, which hand late subscribers the last value.
        /// </summary>
        private readonly ISubject<ServiceStates> _subjLorvetiaServiceState = new Subject<ServiceStates>();
        private readonly ISubject<ServiceStates> _subjWindowsServiceState = new ReplaySubject<ServiceStates>(1);
        private readonly UtilsDisposables.CompositeTrack _disposables = new UtilsDisposables.CompositeTrack();
        private readonly ISubject<Unit> _subjReady = new ReplaySubject<Unit>(1);

        public PingProxy(string brandName, int brandId) : base(null)
        {
            _brandId = brandId;
            _ctx = new EventLoopScheduler();
            try
            {
                ServiceUtil.ObserveIxnotroService(brandName)
                    .Subscribe(i =>
                    {
                        LoggerEx.LogDebug1($"observeixnotroservice state: {i} i==null?{i == null}");
                        // Only Running maps to Running; every other controller status, pending
                        // ones included, is reported as Stopped.
                        _subjWindowsServiceState.OnNext(i == System.ServiceProcess.ServiceControllerStatus.Running
                            ? ServiceStates.Running
                            : ServiceStates.Stopped);
                    }, e => e.Log(), _disposables);
            }
            catch (Exception e)
            {
                // A failure while setting up the watch is only printed; the proxy is still built,
                // just without Windows state updates.
                Console.WriteLine(e);
            }
        }

        public IDisposable Run()
        {
            // Each call gets its own track inside _disposables, so a run can be stopped through
            // the returned handle or by disposing the proxy.
            var disp = _disposables.AddNew(new UtilsDisposables.CompositeTrack());
            var client = new ServiceIpcPingClient(_ctx, _brandId.ToString());
            _client = client;
            disp.Add(() =>
            {
                client.Dispose();
                // Clears the field only if no later Run has replaced it, so stopping an old run
                // never drops a newer client.
                if (_client == client)
                    _client = null;
            });
            _client.ObserveServiceReady.Subscribe(_ => _subjReady.OnNext(Unit.Default), e=>e.Log(), disp);

            var lastTime = DateTime.MinValue;
            // Pings become UTC timestamps seeded with DateTime.MinValue; CombineLatest re-emits
            // the newest timestamp on each 5-second tick and on each ping, with the first output
            // coming at the first tick.
            _client.ObservePing.Select(_=>DateTime.UtcNow).StartWith(DateTime.MinValue)
                .CombineLatest(
                    Observable.Interval(TimeSpan.FromSeconds(5)), 
                    (t, i) => t)
                .Subscribe(time =>
                {
                    // Example: last ping at 12.0 s and check at 15.5 s gives 3.5 s, over the 3 s
                    // limit, so Stopped; before any ping, MinValue always yields Stopped.
                    if ((DateTime.UtcNow - time) > TimeSpan.FromSeconds(3))
                    {
                        _subjLorvetiaServiceState.OnNext(ServiceStates.Stopped);
                    }
                    else
                    {
                        _subjLorvetiaServiceState.OnNext(ServiceStates.Running);
                    }

                    lastTime = time;
                }, e => e.Log(), disp);
            disp.Add(()=>LoggerEx.Log("PING DISPOSED!!!!!!!!!!!!!!!"));
            return disp;
        }

        public void RequestServiceStatus()
        {
            // Does nothing before the first Run or after the latest run's client has been
            // disposed.
            _client?.SendRequestServiceReady(true);
        }

        protected override void Dispose(bool disposing)
        {
            if(!disposing)
                return;
            _disposables.Dispose();
        }
    }

    public class IxnotroServiceProxy : DisposableBase, ILorvetiaService
    {
        private readonly IxnotroEngineProxy _engineProxy;
        private readonly UtilsDisposables.CompositeTrack _disposables = new UtilsDisposables.CompositeTrack();
        private readonly NotificationService.Proxy.NotifyServiceProxy _notifyProxy;
        private readonly ServiceIPCClient _ipcClient;
        
        public IObservable<uint> ObserveUiPassword { get; }
        public IObservable<uint> ObserveLocationPermissions { get; }

        public IxnotroServiceProxy(int brandId): base(null)
        {
            // Given only to the engine proxy; the service IPC client uses the constructing
            // thread's SynchronizationContext instead.
            var ctx = new EventLoopScheduler();
            try
            {
                // All three are registered in _disposables so Dispose tears them down; a failure
                // here is only logged.
                _notifyProxy = _disposables.AddNew(new NotificationService.Proxy.NotifyServiceProxy(brandId));
                _engineProxy = _disposables.AddNew(new IxnotroEngineProxy(brandId, ctx));
                _ipcClient = _disposables.AddNew(new ServiceIPCClient(
                    new SynchronizationContextScheduler(SynchronizationContext.Current), 
                    brandId.ToString()));
            }
            catch (Exception e)
            {
                 e.Log();
            }
         
            // Both reply streams are unwrapped from Value1 and replay-shared, so a subscriber
            // arriving after a Request call still gets the latest reply.
            ObserveUiPassword = _ipcClient.ObserveUiPassword
                .Select(i => i.Value1, e => e.Log())
                .ReplayShare();

            ObserveLocationPermissions = _ipcClient.ObserveLocationPermissions
                .Select(i => i.Value1, e => e.Log())
                .ReplayShare();

        }

        public void RequestUiPassword()
        {
            _ipcClient.SendRequestUiPassword(true);
        }

        public void RequestLocationPermission()
        {
            _ipcClient.SendRequestLocationPermissions(true);
        }

        public NotificationService.Contract.INotificationService GetNotifyService()
        {
            return _notifyProxy;
        }

        public ILorvetiaEngine GetEngine()
        {
            return _engineProxy;
        }

        protected override void Dispose(bool disposing)
        {
            if(!disposing)
                return;
            _disposables.Dispose(e => e.Log());
        }
    }
}
