/*
 * Runs the state-info window as a single-instance WPF app that lives only while the brand's
 * service is running. Main turns off crash dialogs and runs App. OnStartup keeps the display on
 * and loads resources and the logger. If another instance exists, it brings that one forward and
 * exits. Start hooks the exception handlers and session end, reads the brand, follows locale
 * changes, makes sure the service runs and checks it every second, then hands the window to
 * StateInfoPresenter. Everything acquired goes into _disposables, and every exit goes through
 * ForceExit.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

using UtilsDisposables;
using Ixnotro.Common.Ui.Types;
using Ixnotro.Common.Ui.Configs;
using Ixnotro.Common.Ui;
using ServiceTool;
using UtilsCommon;
using DravoDor.Config;
using Ixnotro.Resources.Defines;
using Ixnotro.Resources;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UtilsWpf;
using UtilsWinApi;
using Ixnotro.Common.Utils;

namespace Ixnotro.StateInfo
{
    /// <summary>
    /// Логика взаимодействия для App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Owns every resource and subscription acquired during startup; ForceExit disposes it,
        /// which releases them all together.
        /// </summary>
        private readonly CompositeTrack _disposables;
        /// <summary>
        /// Created through AddNew, so it is owned by _disposables, but ForceExit also disposes it
        /// directly before the composite.
        /// </summary>
        private readonly SerialTrack _windowDisposable;
        private ModuleLogger _moduleLogger;
        private string _brandName;
        private int _brandId;

        public App()
        {
            _disposables = new CompositeTrack();
            _disposables.Add(() =>
            {
                Console.WriteLine("Main disposable disposed!!!");
            });
            _windowDisposable = _disposables.AddNew(new SerialTrack());

            try
            {
                // With OnExplicitShutdown, closing windows does not end the app; only the Shutdown
                // call inside ForceExit does.
                ShutdownMode = ShutdownMode.OnExplicitShutdown;
            }
            catch (Exception ex)
            {
                Loggers.LoggerEx.Log(ex);
            }
        }

        [STAThread]
        public static void Main()
        {
            try
            {
                // Runs before App exists; a failure here is only logged so startup still
                // continues.
                NativeMethods.DisableCrashDialogsOld();
            }
            catch (Exception ex)
            {
                Loggers.LoggerEx.Log(ex);
            }

            try
            {

                var app = new App();
                app.InitializeComponent();
                app.Run();

            }
            catch (Exception ex)
            {
                Loggers.LoggerEx.Log(ex);
            }

        }



        /// <summary>
        /// Clears Console's private cached writers by reflection and then calls its internal
        /// initializer with true, so the next console access builds new writers.
        /// </summary>
        static void InvalidateOutAndError()
        {
            var type = typeof(Console);

            var _out = type.GetField("_out",
                BindingFlags.Static | BindingFlags.NonPublic);

            var _error = type.GetField("_error",
                BindingFlags.Static | BindingFlags.NonPublic);

            var _InitializeStdOutError = type.GetMethod("InitializeStdOutError",
                BindingFlags.Static | BindingFlags.NonPublic);

            _out.SetValue(null, null);
            _error.SetValue(null, null);

            _InitializeStdOutError.Invoke(null, new object[] { true });

        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // The returned handle is registered in _disposables, so the display setting is
            // released when ForceExit disposes the composite.
            _disposables.Add(PowerManagement.PreventDisplayOff());
            try
            {
                // Resources must be initialised before the logger; the resulting model is later
                // handed to Start for locale switching.
                var resourceLoader = InitLogger();
                var otherInst = SingleAppInstanceHelper.TryFindOtherInstance();
                if (otherInst != null)
                {
                    var mf = new MainWindowFinder();
                    SingleAppInstanceHelper.TryBringToFront(otherInst, mf.FindMainWindow(otherInst.Id));
                    System.Threading.Thread.Sleep(2000);
                    Loggers.LoggerEx.Log("Other instance of UI running.. Exit.");
                    // The return keeps Start from running after this instance has begun to exit.
                    ForceExit();
                    return;
                }
                Start(resourceLoader);

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                ShutdownLog(ex);
            }

        }

        private void ShutdownLog(Exception err)
        {
            Loggers.LoggerEx.Log(err);
            ForceExit();
        }

        private ResourceLoader.ResourceModel InitLogger()
        {
            var uiResourceModel = InitResources();

            _moduleLogger = new ModuleLogger(EnvironmentUiConfig.UiBaseLogsDir, "inf");

            return uiResourceModel;
        }

        /// <summary>
        /// Because this is async void, OnStartup regains control at the first await, and exceptions
        /// after that point reach only the try blocks inside this method.
        /// </summary>
        async private void Start(ResourceLoader.ResourceModel model)
        {

            try
            {
                AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledExceptionHandler;
                DispatcherUnhandledException += DispatcherUnhandledExceptionHlr;
                // Ending the user session tears the app down through ForceExit.
                _disposables.AddNew(new SessionTerminate(() =>
                {
                    ForceExit();
                }));
                Loggers.LoggerEx.Log("current dir: " + Directory.GetCurrentDirectory());

            }
            catch (Exception ex)
            {
                Loggers.LoggerEx.Log(ex);
                ShutdownLog(ex);

            }

            var initServiceResources = BrandContract.ServiceResourceLoader.InitServiceResources();
            _brandName = (string)initServiceResources.ResourceDictionary.Get("BrandName");
            // The second argument 0 is passed as the fallback when no BrandId entry is present.
            _brandId = (int)initServiceResources.ResourceDictionary.Get("BrandId", 0);
            Loggers.LoggerEx.Log($"Brand ID: {_brandId}");

            var config = _disposables.AddNew(DravoDor.Config.UiConfigManager.Get());

            // Each locale value from the config is applied to both the global resource manager and
            // the brand model, and the subscription is owned by _disposables.
            config.ObserveConfig.Select(it => it.Current.Locale).Subscribe(loc =>
            {
                Ixnotro.Resources.ResourceManager.SetLocale(loc);
                model.Brand.SetLocale(loc);

            }, e => Loggers.LoggerEx.Log(e), _disposables);
            try
            {
                // If the service is missing, the app asks for it to be started and waits 2 s. The
                // first poll below then fires 1 s later, giving about 3 s before an absent service
                // makes the app exit.
                if (!ServiceUtil.ServiceExistAndRunning(_brandName))
                {
                    Loggers.LoggerEx.LogDebug1("Service not exists ask to start");
                    ServiceUtil.AskToStartIxnotro(_brandName);
                    await Task.Delay(2000);
                }

                // The poll is marshalled to the UI context captured after the await, so ForceExit
                // and Shutdown run on the dispatcher thread.
                Observable.Interval(TimeSpan.FromSeconds(1)).ObserveOn(SynchronizationContext.Current).Subscribe(_ =>
                {
                    if (!ServiceUtil.ServiceExistAndRunning(_brandName))
                    {
                        ForceExit();
                    }
                }, e => Loggers.LoggerEx.LogDebug1(e), _disposables);
                StartMainWindow();
            }
            catch (Exception ex)
            {
                Loggers.LoggerEx.Log(ex);
                ShutdownLog(ex);
            }

        }

        void StartMainWindow()
        {
            var wnd = new MainWindow();
            MainWindow = wnd;
            var pr = new StateInfoPresenter();
            _disposables.Add(pr.Start(wnd, _brandId, _brandName));
            // Since shutdown is explicit, closing the main window must call ForceExit itself or
            // the process would stay alive.
            wnd.ObserveClosing().Subscribe(_ => ForceExit());

        }

        private ResourceLoader.ResourceModel InitResources()
        {

            Ixnotro.Resources.ResourceManager.InitResource();
            DravoDor.ResourceManager.InitResource();
            Ixnotro.Common.Ui.ResourceManager.InitResource();
            return ResourceLoader.LoadResources();
        }

        static void CurrentDomainUnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs e)
        {
            var exceptionObject = e.ExceptionObject;
            if (exceptionObject != null)
            {
                Loggers.LoggerEx.Log(exceptionObject);
            }

            try
            {
                var st = new System.Diagnostics.StackTrace((e.ExceptionObject as Exception), true);

            }
            catch (Exception ex)
            {
                Loggers.LoggerEx.Log(ex);
            }
        }

        /// <summary>
        /// This handler leaves e.Handled unset, so after logging, WPF still treats the exception as
        /// unhandled.
        /// </summary>
        void DispatcherUnhandledExceptionHlr(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            var exception = e.Exception;
            if (exception != null)
            {
                Loggers.LoggerEx.Log(exception);
            }

            try
            {
                var st = new System.Diagnostics.StackTrace(e.Exception, true);

            }
            catch (Exception ex)
            {
                Loggers.LoggerEx.Log(ex);
            }
        }

        /// <summary>
        /// Disposes the window slot first and then the whole composite, logging any disposal
        /// errors. It then calls Shutdown, which raises OnExit, so this method runs a second time
        /// during a normal exit.
        /// </summary>
        void ForceExit([CallerMemberName] string Caller = "", [CallerLineNumber] int ln = 0)
        {
            _windowDisposable?.Dispose();
            _disposables.Dispose(e => Loggers.LoggerEx.Log(e));
            // This is a backstop: whatever the state of Shutdown, the process is killed 2 s later.
            Task.Run(async () =>
            {
                await Task.Delay(2000);
                Process.GetCurrentProcess().Kill();
            });
            Shutdown();
        }

        protected override void OnExit(ExitEventArgs e_)
        {
            base.OnExit(e_);
            // Routes any exit, including one started elsewhere, through the same teardown.
            ForceExit();
        }
    }
}
