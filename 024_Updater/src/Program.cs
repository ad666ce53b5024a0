/*
 * WPF entry point of the updater. Main passes the first two command-line arguments as base URI and
 * postfix, using empty strings when they are missing, and runs the app. The constructor merges
 * shared resource dictionaries and starts logging. OnStartup applies the configured locale and
 * culture and starts the presenter. Start waits for the presenter's first result, launches either
 * the downloaded file or the main executable, and kills the process when that sequence ends, which
 * is how the app exits. Any startup failure falls back to launching the main executable.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Windows;
using BrandContract;
using Ixnotro.Resources;
using Ixnotro.Resources.Defines;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Ui.Types;
using DravoDor.Config;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using Updater.Ui;
using Application = System.Windows.Application;
using ResourceManager = Ixnotro.Resources.ResourceManager;


namespace Updater
{
    public class UpdaterApp : Application
    {
        readonly ModuleLogger _moduleLogger;
        readonly CompositeTrack _disposables = new CompositeTrack();
        readonly string _baseUri;
        readonly string _postfix;
        static System.Globalization.CultureInfo _initialCulture;

        internal UpdaterApp(string baseUri, string postfix)
        {
            // Pack URIs address the XAML dictionaries compiled into the shared resources assembly
            // and into this assembly.
            var dictUri =
               new Uri("pack://application:,,,/" + typeof(GeneralResources).Assembly.GetName().Name + ";component/" + "General.xaml");
            var dictUriP =
                new Uri("pack://application:,,,/" + typeof(UpdaterApp).Assembly.GetName().Name + ";component/" + "general.xaml");
            Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = dictUri });
            Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = dictUriP });
            _baseUri = baseUri;
            _postfix = postfix;
            // With explicit shutdown, closing the dialog does not end the app; it ends through the
            // process kill in Start or the Shutdown call in the catch of OnStartup.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            ServiceResourceLoader.InitServiceResources();
            ResourceLoader.LoadResources();
            Logger.Start(EnvironmentConfig.ServiceBaseLogsDir);
            _moduleLogger = new ModuleLogger(EnvironmentConfig.ServiceBaseLogsDir, "u");
        }

        /// <summary>
        /// Установка культуры и перемещение используемой культуры
        /// в конец коллекции словарей (вместо неиспользуемых/используемых по умолчанию)
        /// </summary>
        /// <param name="culture">рабочие культуры</param>
        public static void SetCulture(string culture)
        {
            // Scans the merged dictionaries for one whose Source contains "Culture" and whose
            // "NameCulture" entry matches the argument exactly, and moves the first match to the
            // end, because WPF looks up merged dictionaries from last to first. When nothing
            // matches, the order stays unchanged.
            var mergedDictionaries = Current.Resources.MergedDictionaries;
            for (var i = 0; i < mergedDictionaries.Count; i++)
            {
                var dictionary = mergedDictionaries[i];
                if (dictionary.Source == null)
                    continue;

                if (dictionary.Source.OriginalString.IndexOf("Culture") == -1)
                    continue;

                if (!dictionary.Contains("NameCulture"))
                    continue;

                if (dictionary["NameCulture"].ToString() != culture)
                    continue;

                // The loop stops right after the move, since removing an item shifts the indices
                // of the ones after it.
                mergedDictionaries.RemoveAt(i);
                mergedDictionaries.Add(dictionary);
                break;
            }

            // Resets the thread culture to the value captured in OnStartup.
            Thread.CurrentThread.CurrentCulture = _initialCulture;
        }

        protected override void OnStartup(StartupEventArgs args)
        {
            base.OnStartup(args);
            
                try
                {
                    AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                    "Start Updater".F(args)
                        .ConsoleDebug();
                    new BehaviorSubject<bool>(false);
                
                Ixnotro.Resources.ResourceManager.InitResource();
                // Falls back to RuRU when no UI config is loaded or it has no locale.
                Ixnotro.Resources.ResourceManager.SetLocale(UiConfigManager.LoadConfig()?.Locale ?? Locales.RuRU);
                

                // Captured before SetCulture runs, since SetCulture restores this value.
                _initialCulture = CultureInfo.CurrentCulture;
             
                SetCulture(CultureInfo.CurrentCulture?.Name ?? "En-en");
                // The disposable returned by Start is kept for the app's lifetime.
                _disposables.Add(Start());
                
            }
            catch (Exception e)
            {
                e.Log();
                // Only a main executable in the current working directory is started; the app then
                // shuts down.
                if (File.Exists("Ixnotro.exe"))
                    Process.Start("Ixnotro.exe");
                Shutdown();
            }
        }


        /// <summary>
        /// Основной метод
        /// </summary>
        IDisposable Start()
        {


           
            var disp = new CompositeTrack();
            var up = new UpdaterPresenter();

            // Only the first presenter result is used. The finally action runs on completion,
            // error or disposal and kills the process, and its own errors are logged.
            up.Start(_baseUri, _postfix).Take(1).FinallySafe(() =>
            {
                Process.GetCurrentProcess()
                    .Kill();
            }, e =>
            {
                e.Log();
            }).Subscribe(r =>
            {
                // The first branch, with no data, starts the main executable; the second receives
                // the downloaded file's path.
                r.Match(_ =>
                {
                    if (File.Exists("Ixnotro.exe"))
                        Process.Start("Ixnotro.exe");

                    return Unit.Default;
                }, it =>
                {
                    // An empty or missing path falls back to the main executable, and if that is
                    // absent too, nothing is started.
                    if (!string.IsNullOrWhiteSpace(it) && File.Exists(it))
                        Process.Start(it);
                    else if (File.Exists("Ixnotro.exe"))
                        Process.Start("Ixnotro.exe");

                    return Unit.Default;
                });
                
            }, e =>
            {
                e.Log();
            }, disp);

            
            // The subscription is registered in disp, so the caller's _disposables holds it.
            return disp;
        }


        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception exception)
                exception.Log();

            e.Log("");
        }
    }

    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                // Example: arguments "A/" and "b.xml" give base "A/" and postfix "b.xml"; with no
                // arguments both are empty.
                var app = new UpdaterApp(args.Any() ? args[0] : "", args.Length > 1 ? args[1] : "");
                // Blocks until the application shuts down or the process is killed.
                app.Run();
            }
            catch
            {
                //Если поймали ошибку, то запускаем приложение без обновления
                Process.Start("Ixnotro.exe");
            }
        }
    }
}
