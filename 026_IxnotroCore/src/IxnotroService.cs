/*
 * Hosts the core background service. The constructor wires an IPC server, a config manager, the
 * engine and a communication manager together, and Run starts the pipelines that link them. Run
 * waits for the engine's first initialization signal. Only then does it start storage and cloud
 * communication, push the UI password and location permissions to the engine and the UI, and mark
 * the service ready. Ping-service readiness replies wait on that ready flag, so Run must be called
 * after construction for readiness to be reported. Disposing the service tears down the
 * components, while the handle returned by Run owns the subscriptions. HttpsStub fires one
 * throwaway HTTPS request in the background at startup.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.ServiceProcess;
using Ixnotro.Common;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Types;
using Ixnotro.Common.Utils.HardwareInfo;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Communication.Core.Messages;
using Ixnotro.Communication.Core.Services;
using Ixnotro.Communication.Interfaces;
using Ixnotro.Communication.Rest;
using Ixnotro.Core.Configs;
using Ixnotro.Core.Engine;
using Ixnotro.Core.Interfaces;
using Ixnotro.Service.Contract;
using Ixnotro.Service.IPC;
using Ixnotro.Storage.Interfaces;
using Ixnotro.Storage.Interfaces.Types;
using ValvoNia.Interfaces;
using ValvoNia.Interfaces.Types;
using Loggers;
using System.Threading;
using System.Threading.Tasks;
using Ixnotro.Backup;
using Microsoft.Win32;
using BrandContract;
using NotificationService.Contract;
using UtilsCommon;
using UtilsDisposables;
using UtilsIPC;
using System.Collections.ObjectModel;

namespace Ixnotro.Core
{
    public class IxnotroService : DisposableBase, ILorvetiaService
    {
        private readonly IServiceResources _resources;
        private readonly CompositeTrack _disposables;
        private readonly IxnotroEngine _engine;
        private readonly IServiceNotificationService _notifyService;
        private readonly VersionPlatform _version;
        private readonly ICommunicationManager _communicationService;
        private readonly IStorageServiceProvider _storage;
        private readonly IScheduler _ctx;
        private readonly IServiceLicense _licenseManager;

        private IObservable<bool> ObserveRequestUiPassword { get; }
        private IObservable<bool> ObserveRequestLocationPermissions { get; }
        private readonly ServiceIPCServer _server;

        private readonly CoreConfigManager _confManager;

        private readonly ISubject<bool> _readySubj = new ReplaySubject<bool>(1);
        private readonly string _baseUri;
        private readonly ServiceIpcPingServer _pingService;

        public IxnotroService(
            IObservable<SessionChangeReason> obsSessions,
            VersionPlatform version,
            IServiceLicense licenseManager,
            IServiceNotificationService notifyService,
            IServiceResources resources,
            IConnectionDb connectionDb,
            IStorageServiceProvider storage,
            IScheduler ctx,
            ServiceIpcPingServer pingService)
        {
            LoggerEx.Log($"{Environment.NewLine}> Core service started <{Environment.NewLine}");
            // Streams passed through ObserveOn(_ctx) are handled on this event loop's single
            // thread, so their callbacks run one at a time.
            _ctx = new EventLoopScheduler();
            _pingService = pingService;
            _baseUri = (string)resources.ResourceDictionary["CloudBaseUri"];
            // Starts a background request to the cloud base URI and returns at once; its outcome
            // is never observed here.
            HttpsStub.WarmHttps(_baseUri);
            _resources = resources;
            var brandId = (int)_resources.ResourceDictionary.Get("BrandId");
            var brandName = (string)_resources.ResourceDictionary.Get("BrandName");
            LoggerEx.Log($"Brand ID: {brandId}");

            // A failed backup initialization is logged and does not stop construction.
            this.DoSafe(() => BackupManager.Init("backup_service.db", EnvironmentConfig.BackupPath),
                err => err.Log());
            _notifyService = notifyService;
            _disposables = new CompositeTrack();
            // The IPC server is keyed by the brand ID as text and is disposed with the service.
            _server = _disposables.AddNew(new ServiceIPCServer(ctx, brandId.ToString()));

            // Each request stream keeps only the first value of the IPC message and moves it onto
            // the service scheduler; Run consumes both only after the engine has initialized.
            ObserveRequestLocationPermissions = _server.ObserveRequestLocationPermissions.Select(i => i.Value1, err => err.Log()).ObserveOn(_ctx).Share();
            ObserveRequestUiPassword = _server.ObserveRequestUiPassword.Select(i => i.Value1, err => err.Log()).ObserveOn(_ctx).ReplayShare();

            _confManager = _disposables.AddNew(CoreConfigManager.Get());
            // Makes sure a configuration exists before the engine, which receives this manager, is
            // created.
            _confManager.CreateIfEmpty();
            _version = version;
            _storage = storage;
            _licenseManager = licenseManager;
            // Session changes are logged and moved onto the service scheduler before the engine
            // sees them; the engine receives only the ID of each license state.
            _engine = _disposables.AddNew(new IxnotroEngine(
                brandId,
                licenseManager,
                obsSessions.ObserveOnSafe(_ctx).DoSafe(i => $"Session state changed: {i}".Log(), err => err.Log()),
                _confManager,
                storage,
                licenseManager.ObserveLicenseState.Select(i => i.Id),
                _resources,
                notifyService,
                _ctx));
            var hardwareInfo = _disposables.AddNew(new HardwareInfo());
            // Takes the engine, brand name and hardware info now; Run later starts it with the
            // version, base URI and license state.
            _communicationService = new CommunicationManager(
                _engine,
                brandName,
                hardwareInfo,
                _storage,
                connectionDb,
                notifyService);
        }

        /// <summary>
        /// Returns a handle owning every subscription Run creates, including those added later when
        /// the engine initializes; disposing it stops the forwarding but not the components
        /// themselves.
        /// </summary>
        public IDisposable Run()
        {
            var disp = new CompositeTrack();
            // Ping and online state from the cloud link are forwarded into the engine as they
            // arrive.
            _communicationService.ObservePing.Subscribe(_engine.SetPing, err => err.Log(), disp);
            _communicationService.ObserveIsOnline.Subscribe(_engine.SetIsOnline, err => err.Log(), disp);
            
            // CombineLatest holds back readiness requests until _readySubj emits, so several
            // requests made before initialization produce one reply when it finishes. Because the
            // subject replays its last value, later requests are answered immediately.
            _pingService.ObserveRequestServiceReady.ObserveOnSafe(_ctx).CombineLatest(_readySubj, (_, __) => Unit.Default).Subscribe(_ =>
            {
                _pingService.SendServiceReady(true);
            }, err => err.Log(), disp);

            // Maps power events to a flag: StatusChange events are dropped, Suspend gives true,
            // and any other mode such as Resume gives false.
            var powerMode = Observable
                .FromEventPattern
                <PowerModeChangedEventHandler, PowerModeChangedEventArgs>(
                    h => SystemEvents.PowerModeChanged += h,
                    h => SystemEvents.PowerModeChanged -= h)
                .Where(i => i.EventArgs.Mode != PowerModes.StatusChange, err => err.Log())
                .Select(e => e.EventArgs.Mode == PowerModes.Suspend, err => err.Log());

            var obsCollectionChanged = _engine.ObserveCollectionChanged.ReplayShare();
            // Take(1) makes the setup below run once, on the first initialization signal only.
            _engine.ObserveInitialized.Take(1).Subscribe(_ =>
            {
                // Storage and communication start only after the engine reports initialization,
                // and their subscriptions join the handle returned by Run.
                disp.Add(_storage.Run(obsCollectionChanged).Subscribe());
                
                disp.Add(_communicationService.Run(_version, _baseUri, _licenseManager.ObserveLicenseState));
                
                // states
                var uipass = 0U;
                // uipass caches the latest configured password so the reset pipeline below can
                // resend it. StartWith(0) makes the engine and the UI receive 0 at once, before
                // the config stream yields a value.
                _confManager.ObserveUiPassword.StartWith((uint)0).Subscribe(i =>
                {
                    uipass = i;
                    _engine.SendUiPassword(uipass);
                    _server.SendUiPassword(uipass);
                }, err => err.Log(), disp);

                // reset request
                Observable.Merge(ObserveRequestUiPassword.Select(v => 0U), _engine.ObserveRequestUiPassword.Select(v => 0U))
                    .Subscribe(i =>
                    {
                        // Any request, whether from the UI over IPC or from the engine, resends
                        // the cached password to both sides; the request value itself is mapped to
                        // 0 and ignored.
                        _engine.SendUiPassword(uipass);
                        _server.SendUiPassword(uipass);
                    }, err => err.Log(), disp);

                // CombineLatest sends nothing until the UI has asked at least once. After that,
                // each new request or config change sends the current configured permissions.
                _confManager.ObserveLocationPermissions.CombineLatest(ObserveRequestLocationPermissions, 
                        (c, _b) => c).Subscribe(i =>
                {
                    $"Send permissions to UI: {i}".Log();
                    _server.SendLocationPermissions(i);
                }, err => err.Log(), disp);
                
                // Marks the service ready, which lets the ping pipeline above answer pending and
                // later readiness requests.
                _readySubj.OnNext(true);
            }, err => Logger.Log(err), disp);

            // The initialization subscription is made before Start, so a signal raised during or
            // after Start reaches the setup above.
            _engine.Start(powerMode);

            return disp;
        }

        public IObservable<bool> PrepareShutdown()
        {
            return _engine.PrepareShutdown();
        }

        /// <summary>
        /// Exposes the config streams directly, without the StartWith default that Run applies to
        /// the password.
        /// </summary>
        public IObservable<uint> ObserveUiPassword => _confManager.ObserveUiPassword;

        public IObservable<uint> ObserveLocationPermissions => _confManager.ObserveLocationPermissions;

        /// <summary>
        /// Goes the way of the engine's own request, so the reset pipeline in Run resends the
        /// password.
        /// </summary>
        public void RequestUiPassword() => _engine.RequestUiPassword();

        public ILorvetiaEngine GetEngine()
        {
            return _engine;
        }

        public INotificationService GetNotifyService()
        {
            return _notifyService;
        }

        protected override void Dispose(bool disposing)
        {
            // Only the managed path does work: it disposes the engine, IPC server, config manager
            // and hardware info registered by the constructor.
            if (!disposing) return;
            _disposables.Dispose();
        }
    }

    public class HttpsStub
    {
        /// <summary>
        /// Returns immediately. The request runs on the thread pool with a three-second timeout and
        /// fixed headers, and every exception is swallowed, so startup never waits on the network
        /// or fails because of it.
        /// </summary>
        public static void WarmHttps(string baseUri)
        {
            Task.Run(async () =>
            {
                var headers = new ReadOnlyDictionary<string, string>(new Dictionary<string, string>()
                {
                    ["X-Client"] = "universal",
                    ["X-Location"] = "universal"
                });
                var cts = new CancellationTokenSource();
                var ct = cts.Token;
                using (var http = new HttpClient() { Timeout = TimeSpan.FromSeconds(3) })
                {
                    try
                    {
                        var locInit = new LocationInit(VersionPlatform.GetVersion(), Environment.MachineName);
                        var reqInit = new MessageSyncTime(baseUri, headers);
                        "Send Initial http request".LogDebug1();
                        // Sends a time-sync message to the base URI and discards its result.
                        await reqInit.SendAsync(http, ct);
                        "Initial http request done".LogDebug1();
                    }
                    catch
                    {
                        // ignored
                    }
                }
                // The token is cancelled and released only after the client is disposed, once the
                // request has finished or failed.
                cts.Cancel();
                cts.Dispose();
            });
        }
    }
}
