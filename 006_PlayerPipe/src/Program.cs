/*
 * Runs the player as a child process. Main reads the start info from the arguments, keeps the
 * machine awake and loads the service resources and the module logger. It then runs a PlayerApp
 * until that app shuts down. Two separate loops check the parent process once a second and kill
 * this process when the parent can no longer be found. PlayerApp merges the shared XAML
 * dictionaries and hooks exception logging. When the start info is real-time, it also creates a
 * RealTimePlayer, pings once the player is initialized and disposes the player on exit.
 */
using BrandContract;
using Ixnotro.Backup;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Ui.Types;
using Ixnotro.Player.IPC;
using Ixnotro.Resources;
using Loggers;
using Player.Contracts;
using Player.Pipe.PlayerPipes;
using System;
using System.Diagnostics;
using System.IO;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using UtilsCommon;
using UtilsDisposables;
using UtilsWinApi;

namespace Player.Pipe
{
    internal class Program
    {
        private static readonly ResourceDictionary _theme = new ResourceDictionary();
        private static ModuleLogger _moduleLogger;
        public static Application application;
        private static string _id;
        private static int _parentPid;
        private static System.Threading.Thread _thrd;

        /// <summary>
        /// WPF needs its UI thread to run in a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // If crash dialogs cannot be disabled, the error is logged and startup goes on.
            try
            {
                NativeMethods.DisableCrashDialogsOld();
            }
            catch (Exception e)
            {
                e.LogE();
            }

            var startInfo = StartInfoFactory.FromInput(args);

            // The id names the log, backup and ping folders or channels. The pid is the parent
            // process that the watchers poll.
            _id = startInfo.Id;
            _parentPid = startInfo.Pid;

            IServiceResources serviceResources = null;

            var disposables = new CompositeTrack();

            // Failures here are swallowed, so _moduleLogger or serviceResources may stay null and
            // reach PlayerApp as null.
            try
            {               
                disposables.Add(PowerManagement.PreventSleep());

                serviceResources = ServiceResourceLoader.InitServiceResources();

                // For example, an id of "42" puts logs in ServiceBaseLogsDir\42, using the prefix
                // "p".
                _moduleLogger = new ModuleLogger(Path.Combine(EnvironmentConfig.ServiceBaseLogsDir, startInfo.Id), "p");
            }
            catch
            {
            }

            disposables.AddNew(PingProc(startInfo.Pid));
            // A second, independent watcher on a background thread; it never exits, but does not
            // keep the process alive after Main returns.
            RunDestructor();
            var app = new PlayerApp(startInfo, _moduleLogger, serviceResources);
            // Blocks until the app shuts down. With OnExplicitShutdown, only a call to Shutdown
            // ends it.
            app.Run();

            // Stops the ping loop and releases the sleep prevention once Run has returned.
            disposables.Dispose();
        }

        /// <summary>
        /// Легкий поток, чтоб прибить процесс
        /// </summary>
        private static void RunDestructor()
        {
            _thrd = new System.Threading.Thread(KillStart);
            _thrd.IsBackground = true;
            _thrd.Start();
        }

        private static void KillStart()
        {
            while (true)
            {
                System.Threading.Thread.Sleep(1000);
                try
                {
                    // GetProcessById throws when no process has the id, and that is the only
                    // signal this loop uses. The result is ignored.
                    var proc1 = Process.GetProcessById(_parentPid);
                }
                catch
                {
                    // Ends the process at once, with no logging and no app shutdown.
                    Process.GetCurrentProcess()?.Kill();
                }
            }
        }

        private static IDisposable PingProc(int parentId)
        {
            // The lock guards the stop flag, which the disposing thread and the polling task
            // share.
            var sync = new object();
            var stop = false;
            var disp = Disposable.Create(() =>
            {
                lock (sync)
                {
                    stop = true;
                }
            });

            Task.Run(() =>
            {
                while (true)
                {
                    var st = false;
                    lock (sync)
                    {
                        st = stop;
                    }

                    // The flag is checked before each one-second sleep, so after disposal one more
                    // parent check can still happen.
                    if (st)
                        return;

                    System.Threading.Thread.Sleep(1000);
                    try
                    {
                        var proc1 = Process.GetProcessById(parentId);
                    }
                    catch (Exception e)
                    {
                        // Unlike KillStart, this loop logs the failure before it kills the
                        // process.
                        e.LogE();
                        "kill process".Log();
                        Process.GetCurrentProcess().Kill();
                    }
                }
            });

            // Disposing only sets the flag. It does not wait for the task to finish.
            return disp;
        }
    }

    /// <summary>
    /// Represents entry point for Player program.
    /// </summary>
    public class PlayerApp : Application
    {
        private readonly StartInfo _info;
        private readonly ModuleLogger _moduleLogger;
        private readonly IServiceResources _serviceResources;
        private readonly CompositeTrack _disposables = new CompositeTrack();

        internal PlayerApp(StartInfo info, ModuleLogger moduleLogger, IServiceResources serviceResources)
        {
            var uri = new Uri("pack://application:,,,/" + typeof(Ixnotro.Resources.GeneralResources).Assembly.GetName().Name + ";component/General.xaml");
            var uri2 = new Uri("pack://application:,,,/" + typeof(PlayerApp).Assembly.GetName().Name + ";component/general.xaml");

            // WPF gives later merged dictionaries priority on duplicate keys, so this order
            // decides which resource wins.
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = uri });
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = uri2 });
            // The templates of the calibration and rules editor (036) and of its shapes (072).
            foreach (var t in new[] { typeof(Garlebex.Calibration.Views.Controls.CalibrationControl), typeof(ShapesControl.Controls.ShapesHost) })
                Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/" + t.Assembly.GetName().Name + ";component/General.xaml") });

            _info = info;
            _moduleLogger = moduleLogger;
            _serviceResources = serviceResources;

            // Closing windows does not end the app; only an explicit Shutdown does.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
        }

        protected override void OnStartup(StartupEventArgs args)
        {
            base.OnStartup(args);

            "PLAYER app startup".Log();

            try
            {
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                DispatcherUnhandledException += PlayerApp_DispatcherUnhandledException;

                ResourceManager.InitResource();
                Ixnotro.Common.Ui.ResourceManager.InitResource();
                ResourceLoader.LoadResources();

                // A backup failure is logged and does not stop startup. Each start id gets its own
                // backup folder.
                this.DoSafe(() => { BackupManager.Init("backup_player.db", System.IO.Path.Combine(EnvironmentConfig.BackupPath, _info.Id)); },
                    e => e.LogE());

                // Any other start type leaves the app running with no player until something calls
                // Shutdown.
                if (_info.InfoType == StartInfoFactory.StartInfoType.RealTime)
                {
                    var player = new RealTimePlayer(this._info.Id, _moduleLogger, _serviceResources);
                    var pingService = _disposables.AddNew(new ChannelIpcPingClient(new NewThreadScheduler(), this._info.Id));

                    // SendPPPing(true) is sent for each ObserveInited value, and the subscription
                    // is owned by _disposables.
                    player.ObserveInited.Subscribe(_ =>
                    {
                        pingService.SendPPPing(true);
                    }, e => e.LogE(), _disposables);

                    Observable.FromEventPattern<ExitEventHandler, ExitEventArgs>(
                        h => this.Exit += h,
                        h => this.Exit -= h)
                        .Subscribe(_ =>
                        {
                            // The player is disposed when the app exits, and any disposal errors
                            // are logged.
                            player.Dispose(e => e.LogE());
                        });
                }
            }
            catch (Exception e)
            {
                e.LogE();
                // A startup failure shuts the app down, which returns control to Main after
                // app.Run.
                Shutdown();
            }
        }

        /// <summary>
        /// Only logs the event. Handled is left unset.
        /// </summary>
        private void PlayerApp_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            e.Log();
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            (e.ExceptionObject as Exception)?.LogE();
            e.Log();
        }

        private void ObserveExit(IObservable<bool> playerObserveExit, IDisposable idisp)
        {
            // Take(1) makes the teardown run once, on the first exit signal, after it is moved to
            // the current context.
            playerObserveExit
                .ObserveOnSafe(SynchronizationContext.Current)
                .Take(1)
                .Subscribe(_ =>
                {
                    try
                    {
                        "Exit".Log();
                        idisp?.Dispose(e => e.LogE());
                        // The two 100 ms delays give disposal and Shutdown time to run before Kill
                        // ends the process regardless.
                        Task.Run(async () =>
                        {
                            await Task.Delay(100);
                            try
                            {
                                Shutdown();
                            }
                            catch { }

                            await Task.Delay(100);
                            Process.GetCurrentProcess().Kill();
                        });
                    }
                    catch
                    {
                    }
                });
        }
    }
}
