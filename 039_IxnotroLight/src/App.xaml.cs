/*
 * Boots the WPF desktop client and keeps it tied to a background Windows service. Main sets
 * process-wide options and runs the App; OnStartup loads resources and logging, exits if another
 * instance is found, and otherwise calls Start. Start shows a splash, reads brand values, migrates
 * legacy configs, waits for the service and then watches its state through a ping proxy. Each time
 * the state becomes Running, StartMainWindow waits for the service-ready signal and builds the
 * proxies, license dialog, modules and main window presenter. Long-lived objects go into
 * _disposables and per-window objects into the _windowDisposable slot, and every Shutdown call
 * goes through ForceExit.
 */
using Ixnotro.Backup;
using Ixnotro.Common;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui;
using Ixnotro.Common.Ui.Configs;
using Ixnotro.Common.Ui.Types;
using static Ixnotro.Common.Ui.Types.ResourceLoader;
using Ixnotro.Common.Utils;
using Ixnotro.Core.Interfaces;
using Ixnotro.Light.ValvoNia;
using Ixnotro.Light.ValvoNia.Ui;
using Ixnotro.Light.ValvoNia.Ui.LicenseDialog;
using Ixnotro.Resources;
using Ixnotro.Resources.Defines;
using Ixnotro.Service.Manager;
using Ixnotro.Service.Proxy;
using Ixnotro.Storage.Proxy;
using DravoDor;
using DravoDor.Windows;
using DravoDor.Windows.Presenters;
using DravoDor.Config;
using ValvoNia.Interfaces;
using Loggers;
using Microsoft.Win32;
using Notify.Service.IPC;
using PerChannelDialog;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using UtilsCommon;
using UtilsDisposables;
using UtilsIPC;
using UtilsWinApi;
using log4net.Repository.Hierarchy;
using System.Diagnostics.Eventing.Reader;
using BrandContract;
using Updater;
using System.Windows.Shell;
using VideoArchive;

namespace Ixnotro.Light
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Assigned in InitResources, so it is null until then; the config subscription in
        /// StartMainWindow calls it on every config change to switch both the shared resources and
        /// the brand model to the new locale.
        /// </summary>
        private Action<Locales> SetLocale { get; set; }

        /// <summary>
        /// Root tracker for everything that lives as long as the process; ForceExit disposes it,
        /// which also cancels Start's token and ends the subscriptions registered with it.
        /// </summary>
        private readonly CompositeTrack _disposables;
        /// <summary>
        /// Holds the composite of the current main window; StartMainWindow sets it to null before
        /// assigning the next composite, so a rebuild after a theme change replaces the previous
        /// window's proxies and subscriptions.
        /// </summary>
        private readonly SerialTrack _windowDisposable;

        private SplashScreen _splash = null;
        private ModuleLogger _moduleLogger = null;
        private NotificationIPCClient _notifyClient;
        private string _brandName = null;
        private int _brandId = 0;
        /// <summary>
        /// Keeps the service info request to at most one per process, because ForceExit can run
        /// several times (for example again from OnExit).
        /// </summary>
        private int _showInfoCounter = 0;

        public App()
        {
            _disposables = new CompositeTrack();
            // Runs when the root tracker is disposed, which marks the final teardown in console
            // output.
            _disposables.Add(() =>
            {
                Console.WriteLine("Main disposable disposed!!!");
            });

            // Registered under the root tracker, so disposing _disposables also reaches the window
            // slot.
            _windowDisposable = _disposables.AddNew(new SerialTrack());
            try
            {
                // With explicit shutdown, closing or rebuilding windows never ends the process; it
                // ends only through the Shutdown call in ForceExit.
                ShutdownMode = ShutdownMode.OnExplicitShutdown;
            }
            catch (Exception ex)
            {
                ex.Log();
            }

        }

        /// <summary>
        /// WPF requires the UI thread to be a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            try
            {
                // Each step before Run has its own try, so a failure here is logged and does not
                // stop the launch.
                NativeMethods.DisableCrashDialogs();
            }
            catch (Exception e)
            {
                e.Log();
            }

            try
            {
                // Sets the protocol for every ServicePointManager-based connection in the process,
                // replacing the default set rather than adding TLS 1.2 to it.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            }
            catch (Exception ex)
            {
                ex.Log("Cannot apply TLS12..");
            }

            var app = new App();
            app.InitializeComponent();
            try
            {
                // Blocks until Shutdown is called; exceptions that escape the message loop are
                // logged here.
                app.Run();
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }

        /// <summary>
        /// Clears Console's cached private writer fields by reflection and invokes its internal
        /// initializer with true, so later console writes bind to the current standard handles; it
        /// depends on private framework member names.
        /// </summary>
        private static void InvalidateOutAndError()
        {
            Type type = typeof(Console);

            var _out = type.GetField("_out", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            var _error = type.GetField("_error", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            var _InitializeStdOutError = type.GetMethod("InitializeStdOutError", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);

            _out.SetValue(null, null);
            _error.SetValue(null, null);

            _InitializeStdOutError.Invoke(null, new object[] { true });
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // The returned handle is kept in the root tracker, so the display stays on until
            // teardown.
            _disposables.Add(PowerManagement.PreventDisplayOff());

            try
            {
                // Logging is set up before the instance check so the duplicate-instance exit can
                // be logged.
                var model = InitLogger();

                var other = SingleAppInstanceHelper.TryFindOtherInstance();
                if (other != null)
                {
                    var winfinder = new UtilsWpf.MainWindowFinder();

                    SingleAppInstanceHelper.TryBringToFront(other, winfinder.FindMainWindow(other.Id));
                    System.Threading.Thread.Sleep(2000);

                    $"Other instance of UI running.. Exit.".Log();
                    // A duplicate launch exits without asking the service to show info.
                    ForceExit(false);
                }
                else
                {
                    Start(model);
                }
            }
            catch (Exception ee)
            {
                // Start is async void, so only failures before its first await reach this catch;
                // later ones go to Start's own catches or the dispatcher handler.
                Console.WriteLine(ee);
                ShutdownLog(ee);
            }
        }

        private void ShutdownLog(Exception err)
        {
            err.Log();
            ForceExit(true);
        }

        private ResourceModel InitLogger()
        {
            var model = InitResources();

            // Logs are written under the UI logs directory with the "ui" module name.
            _moduleLogger = new ModuleLogger(EnvironmentUiConfig.UiBaseLogsDir, "ui");

            return model;
        }

        /// <summary>
        /// Runs on the UI thread; each await resumes on the dispatcher context, so
        /// SynchronizationContext.Current stays the UI context in every later step.
        /// </summary>
        private async void Start(ResourceModel model)
        {
            var cts = new CancellationTokenSource();
            var token = cts.Token;
            // Cancelling on teardown aborts a pending Task.Delay in the service-wait loop.
            _disposables.Add(() =>
            {
                cts.Cancel();
                cts.Dispose();
            });

            //Show window loading
            try
            {
                _splash = new SplashScreen(model.Dll, "splash.png");
                // WPF SplashScreen.Show(autoClose: false, topMost: true), so the splash stays
                // until it is closed explicitly when the service reports ready.
                _splash?.Show(false, true);
            }
            catch (Exception ex)
            {
                ex.Log();
            }

            try
            {
                // Both handlers only log; neither marks the exception handled.
                AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledExceptionHandler;
                DispatcherUnhandledException += DispatcherUnhandledExceptionHlr;

                // The callback exits with the service info request enabled.
                _disposables.AddNew(new SessionTerminate(() =>
                {
                    ForceExit(true);
                }));

                $"current dir: {Directory.GetCurrentDirectory()}".Log();
            }
            catch (Exception ex)
            {
                ex.Log();
                ShutdownLog(ex);
            }

            var serviceRes = ServiceResourceLoader.InitServiceResources();

            // _brandName names the service for the running check and AskToShowInfo; _brandId,
            // defaulting to 0, selects the IPC channel for the notification client and the
            // proxies.
            _brandName = (string)serviceRes.ResourceDictionary.Get("BrandName");
            _brandId = (int)serviceRes.ResourceDictionary.Get("BrandId", 0);
            $"Brand ID: {_brandId}".Log();

            // Notifications arrive on a new thread, so the stop-service subscription below
            // marshals them to the UI context.
            _notifyClient = _disposables.AddNew(new NotificationIPCClient(new NewThreadScheduler(), _brandId.ToString()));
            try
            {
                // A failed backup init is only logged and startup continues.
                BackupManager.Init("backup_ui.db", EnvironmentConfig.BackupPath);
            }
            catch (Exception ex)
            {
                ex.Log();
            }

            // Configs of an older version are moved before the service wait and the main window,
            // whenever the legacy core config exists (the service has already written the current
            // one at its first start); the migration deletes the legacy folder, so it runs once.
            // The migration's result stream never completes, so only its first result is awaited.
            try
            {
                var legacyConfig = Path.Combine(Ixnotro.Core.Configs.CoreEnvironmentConfig.LegacyCoreConfigDir, EnvironmentConfig.ConfigName);
                if (File.Exists(legacyConfig))
                {
                    "Legacy configs found, migrating".Log();
                    await new ConfigMigratorPresenter(new SynchronizationContextScheduler(SynchronizationContext.Current))
                        .Start((string)serviceRes.ResourceDictionary.Get("CloudBaseUri"))
                        .ObserveOnSafe(SynchronizationContext.Current)
                        .Take(1);
                }
            }
            catch (Exception ex)
            {
                ex.Log();
            }

            try
            {
                int counter = 0;
                // Polls every 2 seconds; after the tenth failed poll (about 20 seconds) it calls
                // ForceExit, which disposes the root tracker and cancels the token, so the next
                // Task.Delay throws and control reaches the catch below.
                while (!ServiceTool.ServiceUtil.ServiceExistAndRunning(_brandName))
                {
                    "Service not running wait".LogDebug1();
                    await Task.Delay(2000, token);
                    counter++;
                    if (counter == 10 || token.IsCancellationRequested)
                    {
                        "Service not running. Exit".Log();
                        ForceExit(false);
                    }
                }

                "Service is running contnue startup".LogDebug1();

                // Reached only once the service reports running.
                PrepareMainWindowStart(serviceRes);
            }
            catch (Exception ex)
            {
                ex.Log();
                ShutdownLog(ex);
            }
            //Stop service request
            try
            {
                // Only a stop request carrying Value1 == true closes the UI, without an info
                // request.
                _notifyClient
                    .ObserveStopService
                    .ObserveOn(SynchronizationContext.Current)
                    .Where(i => i.Value1)
                    .Subscribe(_ =>
                    {
                        "Shutting down from the Notification service".Log();
                        ForceExit(false);
                    }, e => e.Log(), _disposables);
            }
            catch (Exception ex)
            {
                ex.Log();
            }


        }

        /// <summary>
        /// Exits on any state other than Running; each transition into Running, including a later
        /// one, calls StartMainWindow.
        /// </summary>
        private void PrepareMainWindowStart(BrandContract.IServiceResources serviceRes)
        {
            "Prepare to start".LogDebug1();

            // The ping proxy lives in the root tracker, so it survives main window rebuilds.
            var ping = _disposables.AddNew(new PingProxy(_brandName, _brandId));

            var obsWinServiceState = ping.ObserveWindowsServiceState;
            var currentState = ServiceStates.None;

            // currentState starts at None, so the first reported state always passes the filter
            // and repeats of the same state are dropped.
            obsWinServiceState
                .ObserveOnSafe(SynchronizationContext.Current)
                .Where(i => currentState != i)
                .Subscribe(i =>
                {
                    $"Service State Changed : {i}".LogDebug1();
                    currentState = i;

                    if (i == ServiceStates.Running)
                    {
                        StartMainWindow(ping, serviceRes);
                    }
                    else
                    {
                        $"Service state: {i} FORCE EXIT!".Log();
                        ForceExit(false);
                    }

                }, (e) => e.Log(), _disposables);
        }

        /// <summary>
        /// Called at startup and again on each theme change; each call builds a fresh composite, so
        /// the old window's presenter, proxies and subscriptions are all replaced together.
        /// </summary>
        private void StartMainWindow(PingProxy ping, IServiceResources serviceRes)
        {


            "Running Main Window".Log();

            ("\r\n" + $"Current version: {VersionPlatform.GetVersion().Version}").Log();
            var conf = _disposables.AddNew(UiConfigManager.Get());
            var syncCtxScheduler = new SynchronizationContextScheduler(SynchronizationContext.Current);

            var disp = new CompositeTrack();

            disp.Add(ping.Run());
            disp.Add(() => $"DISPOSING MAIN WINDOW STARTUP".Log(), e => e.Log());

            // Shows the splash again one second after this call unless the composite is disposed
            // first.
            disp.Add(syncCtxScheduler.Schedule(0, TimeSpan.FromSeconds(1), (c, __) =>
            {
                _splash?.Show(false, true);
                return Disposable.Empty;
            }));

            // Clearing the slot first releases the previous composite before the new one is
            // stored.
            _windowDisposable.Disposable = null;
            _windowDisposable.Disposable = disp;

            // Take(1) ensures only the first ready signal builds the UI for this composite.
            ping.ObserveServiceReady
                    .Take(1)
                    .ObserveOnSafe(SynchronizationContext.Current)
                    .Subscribe(__ =>
                    {
                        // Closes the splash over a one-second fade.
                        _splash?.Close(TimeSpan.FromSeconds(1));
                        "SERVICE READY RECEIVED Running UI".Log();

                        var serviceProxy = disp.AddNew(new IxnotroServiceProxy(_brandId));
                        var engineProxy = serviceProxy.GetEngine();

                        var uicfgdisp = disp.AddNew(new SerialTrack());
                        // Each config pushes its locale and its IPC form to the engine, then
                        // re-subscribes so engine requests are answered with this latest form;
                        // clearing uicfgdisp first keeps a single responder.
                        conf.ObserveConfig
                        .Select(it => it.Current, e => e.Log())
                        .Subscribe(it =>
                        {
                            SetLocale(it.Locale);
                            var ipcconf = UiConfigEx.ConvertIpc(it);
                            engineProxy.SetUiConfig(ipcconf);
                            uicfgdisp.Disposable = null;
                            uicfgdisp.Disposable = engineProxy.ObserveRequestUiConfig.Subscribe(_ =>
                            {
                                engineProxy.SetUiConfig(ipcconf);
                            }, e => e.Log());
                        }, e => e.Log(), disp);

                        // A missing IsDemo entry counts as false.
                        var isDemo = (bool?)serviceRes.ResourceDictionary.Get("IsDemo") ?? false;
                        var lauFallbackUrl = (string)serviceRes.ResourceDictionary.Get("ActivateUri");
                        var licenseManager = disp.AddNew(new LicenseManagerProxy(syncCtxScheduler, _brandId));
                        var validationManager = new ActivationUtils(lauFallbackUrl, _brandId, isDemo);
                        var presenter = new LicenseDialogPresenter(licenseManager, validationManager);

                        var videoArchiveModuleContext = new VideoArchiveModuleContext(syncCtxScheduler, serviceRes);
                        var modulesDisposable = disp.AddNew(new ModulesDialogsContainer(engineProxy, new ModuleContext[] { videoArchiveModuleContext, new Ixnotro.Storage.Ui.Statistics.StatisticsModuleContext(syncCtxScheduler) }));

                        var storageProvider = disp.AddNew(new StorageProviderProxy(_brandId));

                        var mwp = disp.AddNew(new MainWindowPresenter(
                            VersionPlatform.GetVersion(),
                            serviceProxy,
                            presenter,
                            storageProvider,
                            licenseManager,
                            syncCtxScheduler
                            ));
                        var info = disp.AddNew(new Ixnotro.Common.Utils.HardwareInfo.HardwareInfo());

                        var updater = new AutoUpdater(
                          (string)serviceRes.ResourceDictionary["ServerBaseUri"],
                          (string)serviceRes.ResourceDictionary["UpgradePostfix"]);
                        // The Finally on the presenter stream exits the app unless a theme rebuild
                        // started, so the flag must be set before StartMainWindow replaces this
                        // composite and ends the stream.
                        var rebuilding = false;

                        // The presenter result picks one of four branches: exit with info request,
                        // locale change (stored in the config, which the subscription above then
                        // applies), theme change with rebuild, or launching the updater and
                        // exiting.
                        mwp.Start(conf, modulesDisposable, info, updater)
                            .FinallySafe(() => { if (!rebuilding) ForceExit(false); }, e => e.Log())
                            .Subscribe(
                                it => it?
                                .Match(
                                    _ =>
                                    {
                                        $"main window presenter returns exit".Log();
                                        ForceExit(true);
                                        return false;
                                    },
                                    loc =>
                                    {
                                        $"main window presenter returns set locale".Log();
                                        conf.SetLocale(loc);
                                        return true;
                                    },
                                    theme =>
                                    {
                                        $"main window presenter returns change theme".Log();
                                        Ixnotro.Resources.ResourceManager.SetTheme(theme);
                                        conf.SetTheme(theme);
                                        rebuilding = true;
                                        StartMainWindow(ping, serviceRes);
                                        return true;
                                    },
                                    _ =>
                                    {
                                        $"main window presenter returns update".Log();
                                        // The updater receives the base URI and the postfix as two
                                        // space-separated arguments.
                                        Process.Start("Updater.exe", updater.BaseUpdateUri + " " + updater.Postfix);
                                        ForceExit(false);
                                        return true;
                                    }
                                    ),
                            e => e.Log(),
                            disp);

                        serviceProxy.RequestLocationPermission();

                    }, e => e.Log(), disp);

            // Interval with Take(1) fires once, five seconds after subscription, asking for the
            // service status.
            Observable.Interval(TimeSpan.FromSeconds(5)).Take(1)
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(_ =>
                {
                    "ping.RequestServiceStatus(); ".Log();
                    ping.RequestServiceStatus();
                }, e => e.Log(), disp);
        }

        private ResourceModel InitResources()
        {
            try
            {
                // A failure in any init skips the rest of this block, but resources are still
                // loaded below.
                Ixnotro.Resources.ResourceManager.InitResource();
                Ixnotro.Service.Manager.ResourceManager.InitResource();
                DravoDor.ResourceManager.InitResource();
                Ixnotro.Light.ValvoNia.Ui.ResourceManager.InitResource();
                PerChannelDialog.ResourceManager.InitResource();
                VideoArchive.ResourceManager.InitResource();
                Ixnotro.Common.Ui.ResourceManager.InitResource();
                Ixnotro.Storage.Ui.ResourceManager.InitResource();
                PanelRecentEvents.ResourceManager.InitResource();
                PanelDevices.ResourceManager.InitResource();
                Ixnotro.Core.Ui.ResourceManager.InitResource();
                PanelNotify.ResourceManager.InitResource();
                Player.Settings.Common.Ui.ResourceManager.InitResource();
            }
            catch (Exception ex)
            {
                ex.Log();
            }

            var model = ResourceLoader.LoadResources();

            // The closure captures this model, so later locale changes reach the same brand
            // instance.
            SetLocale = (loc) =>
            {
                Ixnotro.Resources.ResourceManager.SetLocale(loc);
                model.Brand.SetLocale(loc);
            };

            return model;
        }

        /// <summary>
        /// Logs only; the runtime's handling of the exception continues unchanged.
        /// </summary>
        private static void CurrentDomainUnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject != null)
            {
                e.ExceptionObject.Log();
            }

            try
            {
                var st = new StackTrace(e.ExceptionObject as Exception, true);
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }

        /// <summary>
        /// Handled stays false, so WPF still treats the exception as unhandled after it is logged.
        /// </summary>
        private void DispatcherUnhandledExceptionHlr(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (e.Exception != null)
            {
                e.Exception.Log();
            }

            try
            {
                var st = new StackTrace(e.Exception, true);
            }
            catch (Exception ex)
            {
                ex.Log();
            }
        }

        protected override void OnExit(ExitEventArgs e_)
        {
            base.OnExit(e_);
            // Also runs when Shutdown came from ForceExit, so ForceExit runs again here without
            // the info request.
            ForceExit(false);
        }

        /// <summary>
        /// The caller attributes fill in the calling member and line for the log; the info request
        /// is sent only on the first call with showInfo true, then both trackers are disposed and
        /// the app shuts down.
        /// </summary>
        private void ForceExit(bool showInfo, [CallerMemberName] string Caller = "", [CallerLineNumber] int ln = 0)
        {
            if (showInfo && _showInfoCounter == 0)
            {
                $"{Environment.NewLine}Sending GoingToClose caller:{Caller} line:{ln}".Log();
                _showInfoCounter++;

                ServiceTool.ServiceUtil.AskToShowInfo(_brandName);

            }

            _disposables.Dispose(e => e.Log());
            _windowDisposable?.Dispose();
            this.Shutdown();
        }
    }
}
