/*
 * Builds and runs the main application window. The constructor takes the service's engine and
 * location-permission stream and sets up observers for discovered devices, service channels,
 * notifications, recent events and video channels. Start creates the window, its view model and
 * settings, and returns one merged result stream. A password value of zero shows the window
 * directly; any other value shows a password prompt first. Once the window has loaded, RunMainFlow
 * starts the panel observers and routes their outputs. Everything Start creates is disposed when
 * the returned stream finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Windows;
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui;
using Ixnotro.Common.Ui.Control.Dialogs;
using Ixnotro.Common.Ui.Interfaces;
using Ixnotro.Common.Utils.HardwareInfo;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Permissions;
using Ixnotro.Core.Interfaces.Records;
using Ixnotro.Core.Ui.Settings;
using Ixnotro.Storage.Configs;
using Ixnotro.Storage.Interfaces;
using Ixnotro.Storage.Ui.Settings;
using DravoDor.Configs.PanelVideoChannelsConfig;
using DravoDor.PanelVideoChannels;
using DravoDor.Utils;
using DravoDor.Windows.ViewModels;
using DravoDor.Config;
using ValvoNia.Interfaces;
using Loggers;
using PerChannelDialog;
using Updater;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using Result = DravoDor.Results.MainWindowPresenter.Result;

namespace DravoDor.Windows.Presenters
{
    public partial class MainWindowPresenter : DisposableBase
    {
        private readonly Ixnotro.Core.Interfaces.ILorvetiaService _service;
        private readonly IStorageProvider _storageProvider;
        private readonly ILicenseManager _licManager;
        private readonly ContentPresenterFactory _presFactory;
        private readonly IScheduler _ctx;
        private readonly VideoChannelsObserver _videoChannelsObserver;
        private readonly ServiceChannelsObserver _serviceChannelsObserver;
        private readonly RecentEventsObserver _recentEventsObserver;
        private readonly DiscoveredObserver _discoveredObserver;
        private readonly NotifyObserver _notifyObserver;
        /// <summary>
        /// Shared between RunMainFlow and the video channels observer: the flow pushes highlight
        /// records coming from any panel, and the video channels observer receives them. It is
        /// created once, so every main flow uses the same subject.
        /// </summary>
        private readonly Subject<ChanIdValueRecord<bool>> _subjHighlightedChannel;
        private readonly VersionPlatform _version;
        private readonly ILicenseDialogPresenter _licPresenter;
        private readonly ILorvetiaEngine _engine;
        private readonly NotificationService.Contract.INotificationService _notifyService;
        /// <summary>
        /// Holds only the delayed initialize-request subscription made in RunMainFlow, and is
        /// released in Dispose(bool). Everything else is owned by the CompositeTrack that Start
        /// creates.
        /// </summary>
        private readonly CompositeTrack _disposables = new CompositeTrack();

        public MainWindowPresenter(VersionPlatform version, ILorvetiaService service,
            ILicenseDialogPresenter licPresenter, IStorageProvider storageProvider, ILicenseManager licManager, IScheduler ctx)
        {
            _licManager = licManager;
            _version = version;
            _licPresenter = licPresenter;
            _storageProvider = storageProvider;
            _ctx = ctx;
            _service = service;
            _engine = _service.GetEngine();
            _notifyService = _service.GetNotifyService();

            // Issued in the constructor, before any observer below is created or started.
            _notifyService.RequestInitialInto();

            _subjHighlightedChannel = new Subject<ChanIdValueRecord<bool>>();

            // Captures the synchronization context current while the constructor runs, so
            // permission updates and everything derived from them are delivered on that context.
            var obsLocPermission = _service.ObserveLocationPermissions.ObserveOnSafe(SynchronizationContext.Current)
                .Select(LocationPermissionConverter.Convert,
                 e => LoggerEx.Log(e));
            // Narrows the converted flag set to one boolean: true only when it contains
            // ALLOW_DISABLE_VCVR_USE. Only the discovered observer gets this form; the other
            // observers get the full flag set.
            var obsVcvrPermission = obsLocPermission.Select(i => 
                    i.Contains(LocationPermissionFlags.ALLOW_DISABLE_VCVR_USE),
                e => LoggerEx.Log(e));
            _discoveredObserver = new DiscoveredObserver(_engine, obsVcvrPermission, ctx);
            _serviceChannelsObserver = new ServiceChannelsObserver(service, obsLocPermission, ctx);
            _notifyObserver = new NotifyObserver(_engine, obsLocPermission, ctx);
            _recentEventsObserver = new RecentEventsObserver(service, ctx);
            _videoChannelsObserver = new VideoChannelsObserver(_engine, ctx);
            _presFactory = new ContentPresenterFactory();
        }

        /// <summary>
        /// Creates and shows WPF objects and reads SynchronizationContext.Current, so it has to run
        /// on the UI thread. Nothing is released until the returned stream finishes; at that point
        /// its Finally disposes every resource collected in disp.
        /// </summary>
        public IObservable<Result> Start(UiConfigManager uiConfigManager,
            ModulesDialogsContainer dialogContainer, IHardwareInfo ihwInfo, AutoUpdater updater)
        {
            LoggerEx.Log("Main window presenter start");
            var disp = new CompositeTrack();

            // The panel config manager is owned by disp. LayoutFactory, RunMainFlow and the video
            // panel settings all share this one instance.
            var videoPanelConfManager = disp.AddNew(VideoPanelConfigManager.Get());
            LayoutFactory.Init(videoPanelConfManager);

            var view = new MainWindow {Title = $"{Application.Current.TryFindResource("Title")} {_version.Version.ToString(3)} {_version.Platform}"};

            var dlgPresenter = _presFactory.GetModalDialogPresenter(view);

            // One-shot update prompt. Remote data is fetched on a new thread, and a null answer is
            // dropped, so no dialog appears and this branch emits nothing. Otherwise the data
            // moves to the UI context and CheckUpdate's answer becomes the result.
            var obsAvailableUpdater = Observable.Return(_version.Version)
                .ObserveOnSafe(new NewThreadScheduler())
                .Select(updater.GetRemoteData, e => LoggerEx.Log(e))
                .Switch()
                .Where(i => i != null)
                .ObserveOnSafe(SynchronizationContext.Current)
                .Select(it => CheckUpdate(dlgPresenter, it.Version, it.Message, it.Link),
                    e => LoggerEx.Log(e))
                .Switch();

            // Fetches immediately, because of StartWith, and then every 30 minutes. Null answers
            // are not filtered here, and the stream is only passed on to StartMain.
            var obsUpdater = Observable.Interval(TimeSpan.FromMinutes(30))
                .StartWith(0L)
                .Select(_ => _version.Version)
                .Select(updater.GetRemoteData, e => LoggerEx.Log(e))
                .Switch()
                .ObserveOnSafe(SynchronizationContext.Current);

            // Pings the engine once per second for as long as disp is alive.
            SafeEx.Subscribe(Observable.Interval(TimeSpan.FromMilliseconds(1000)),
                _ => _engine.PingUi(), e => LoggerEx.Log(e),
                disp);

            // Reduces the raw permission bitmask to the two panel flags the view model uses. A
            // mask with both bits gives both flags, a mask with only the full video panel bit
            // gives a one-element array, and a mask with neither gives an empty array.
            var uiLocPermission = _service.ObserveLocationPermissions.Select(i =>
                {
                    var r = new HashSet<LocationPermissionFlags>();
                    if ((i & (uint)LocationPermissionFlags.ALLOW_FULL_VIDEO_PANEL) > 0)
                        r.Add(LocationPermissionFlags.ALLOW_FULL_VIDEO_PANEL);
                    if ((i & (uint)LocationPermissionFlags.ALLOW_RECENT_EVENTS_PANEL) > 0)
                        r.Add(LocationPermissionFlags.ALLOW_RECENT_EVENTS_PANEL);
                    return r.ToArray();
                },
                e => LoggerEx.Log(e)).ObserveOn(SynchronizationContext.Current);
            var viewModel = new MainWindowViewModel(_version, ihwInfo, uiLocPermission, _licManager);
            view.DataContext = viewModel;
            // WPF can raise Loaded more than once, so Take(1) keeps the license init and the main
            // flow from starting twice. The flow's subscription is handed to disp.
            view.ObserveLoaded().Take(1)
                .Subscribe(_ =>
                {
                    _licManager.RequestInit();
                    view.Activate();
                    disp.Add(RunMainFlow(view, videoPanelConfManager, dialogContainer, _licManager));
                }, e => LoggerEx.Log(e), disp);

            // где Id ==0 - показать Главное окно, иначе Ввод пароля.
            var enterPassPresenter = new EnterPasswordPresenter();
            // Holds the window state for the latest password value. Each new value first disposes
            // the previous one, which hides the window before the new decision. The Finally clause
            // also disposes it when the stream ends.
            IDisposable release = null;
            LoggerEx.Log("Start UI password listening");
            var result = _service.ObserveUiPassword
                .ObserveOnSafe(SynchronizationContext.Current)
                .FinallySafe(() => release?.Dispose(), e => LoggerEx.Log(e))
                .Select(crc =>
                {
                    LoggerEx.LogDebug1($"++++++++++++++++==   CRC:{crc}");
                    release?.Dispose(); 
                    // Also registered in disp, so a shown window is hidden when Start's resources
                    // are disposed.
                    var wndDisp = disp.AddNew(new CompositeTrack());
                    release = wndDisp;
                    try
                    {
                        if (crc == 0)
                        {
                            LoggerEx.Log("CRC == 0, SHOW MAIN WINDOW!");
                            view.Show();
                            wndDisp.Add(view.Hide);
                        }
                        else
                        {
                            // The first case of the prompt's result shows the window and registers
                            // its hiding, then yields a skip result. The other case yields an exit
                            // result.
                            var resPass = enterPassPresenter.Start(crc)
                                .Select(i => i.Match(_ =>
                                    {
                                        view.Show();
                                        wndDisp.Add(view.Hide);
                                        return Result.SkipReturn();
                                    },
                                    _ => Result.ReturnWithExit(Unit.Default)));
                            return resPass;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure while showing is only logged; the value then falls through to
                        // a plain skip result.
                        LoggerEx.Log(ex);
                    }
                    return Observable.Return(Result.SkipReturn());
                },
                    e => LoggerEx.Log(e));
            // Fires once, one second after Start. It is not added to disp, so it still runs if the
            // returned stream is disposed within that second.
            Observable
                .Interval(TimeSpan.FromSeconds(1))
                .Take(1)
                .Subscribe(_ =>
                {
                    LoggerEx.Log("_service.RequestUiPassword();");
                    _service.RequestUiPassword();
                });

            // The storage config manager and the combined settings context are both owned by disp.
            // The storage settings get the same filtered panel permissions as the view model.
            var storSettings = new StorageSettings(disp.AddNew(StorageConfigManager.Get()), uiLocPermission);
            var vpSettings = new VideoPanelSettingContext(videoPanelConfManager, uiConfigManager);
            var sayS = new GlobalSettingsContext(_engine);
            var compositeSettings = disp.AddNew(new SettingsContext(storSettings, vpSettings, sayS));

            var mainResult = StartMain(view, dlgPresenter, viewModel, compositeSettings, obsUpdater);
            // Runs when disp is disposed. Any exception from closing the window is swallowed so
            // that it does not surface from disposal.
            disp.Add(() =>
            {
                try
                {
                    view.Close();
                }
                catch (Exception)
                {
                    // ignored
                }
            });
            // Merges the password flow, the one-shot update prompt and the main window's results.
            // In Finally, disp is disposed first, and each error is logged. The window is then
            // closed only if it is still visible, since disp's own close action has normally
            // already run.
            return Result.Merge(result.Switch(), obsAvailableUpdater, mainResult)
                .FinallySafe(() =>
                {
                    LoggerEx.Log("Finally on Main window presenter");
                    disp.Dispose(e => LoggerEx.Log(e));
                    if (!view.IsVisible) return;
                    LoggerEx.Log("On Close Main Window");
                    view.Close();
                }, e => { });
        }

        /// <summary>
        /// Builds an install-update dialog. The format call receives the remote version and an
        /// empty string as its two arguments. If showing the dialog throws, the failure is logged
        /// and the returned stream still waits on the dialog's commands.
        /// </summary>
        private IObservable<Result> CheckUpdate(IContentPresenter dlgPresenter,
            string version, string message, string directLink)
        {  
            var sure = new AreYouSureDialog
            {
                Title = Application.Current.TryFindResource("InstallUpdate")?.ToString(),
                Caption = string.Format(Application.Current.TryFindResource("NewVersionAvailable").ToString(), version, ""),
                DirectLink = directLink,
                Content = message
            };

            try
            {
                sure.ResizeMode = ResizeMode.NoResize;
                dlgPresenter.Show(sure, true);
            }
            catch (Exception x)
            {
                LoggerEx.Log(x);
            }
            // Whichever of Yes or No comes first decides the result: Yes asks for an update, No is
            // a skip. The dialog is closed when that single value completes the stream or when the
            // subscription is disposed.
            return Observable.Merge(
                        sure.YesCommand.Select(_ => Result.ReturnWithUpdate(Unit.Default)),
                        sure.NoCommand.Select(_ => Result.SkipReturn()))
                .Take(1).FinallySafe(() => dlgPresenter.Close(sure), 
                    e => LoggerEx.Log(e));
        }

        /// <summary>
        /// Starts every panel observer against the loaded window and returns the subscription that
        /// keeps them running. Start stores it in disp, so it lives as long as the window flow.
        /// </summary>
        private IDisposable RunMainFlow(MainWindow view,
            IVideoPanelConfigManager ipanelConfMngr, 
            ModulesDialogsContainer dialogContainer, ILicenseManager licManager)
        {
            // These subjects feed panel create and remove requests from any observer back into the
            // video channels observer. That lets one panel ask for a video panel to be added or
            // removed.
            var subjCreateUiPanel = new Subject<Id<ICoreChannelConfigModel>>();
            var subjRemoveUiPanel = new Subject<Id<ICoreChannelConfigModel>>();

            {
                var pres = _presFactory.GetVideoChannelsPanelPresenter(view); 
                var dlgPresenter = _presFactory.GetModalDialogPresenter(view);
                var obsDiscoveredPanel = _discoveredObserver
                    .Start(_presFactory.GetDiscoveredPanelPresenter(view));

                var obsVideoChannels = _videoChannelsObserver
                    .Start(pres, ipanelConfMngr, dialogContainer.MenuItems,
                        subjCreateUiPanel, subjRemoveUiPanel, _subjHighlightedChannel);

                var obsServiceChannels = _serviceChannelsObserver
                    .Start(ipanelConfMngr, _presFactory.GetServiceChannelsPanelPresenter(view),
                        dialogContainer.MenuItems, licManager);

                var obsRecentEvents = _recentEventsObserver
                    .Start(_presFactory.GetRecentEventsPanelPresenter(view));

                var obsNotify = _notifyObserver
                    .Start(_presFactory.GetNotifyPanelPresenter(view), _notifyService);

                // Requests engine initialization once, two seconds after the observers start. The
                // subscription is tied to the presenter's own disposables, not to disp, so only
                // disposing the presenter cancels it.
                SafeEx.Subscribe(Observable.Interval(TimeSpan.FromSeconds(2)).Take(1),
                    _ =>
                    {
                        LoggerEx.Log("REQUEST INITIALIZE");
                        _engine.RequestInitialize();
                    },
                    e => LoggerEx.Log(e), _disposables);

                // Each merged item matches one of four cases. The first two forward panel ids to
                // the create and remove subjects. The third opens a module dialog for a channel,
                // and the fourth forwards a highlight record. Every case yields a skip result.
                var processorResult = Observable.Merge(
                        obsDiscoveredPanel,
                        obsVideoChannels,
                        obsServiceChannels,
                        obsNotify,
                        obsRecentEvents
                    )
                    .Select(it => it.Match(id =>
                        {
                            subjCreateUiPanel.OnNext(id);
                            return Result.SkipReturn();
                        },
                        id =>
                        {
                            subjRemoveUiPanel.OnNext(id);
                            return Result.SkipReturn();
                        },
                        chan =>
                        {
                            LoggerEx.Log("SHOW VIDEO ARCHIVE");
                            // The record's value is the Guid of the module whose dialog opens
                            // for the record's channel.
                            dialogContainer.ShowModuleDialog(dlgPresenter,
                                chan.Value, _engine.GetVideoChannel(chan.Id), _service.GetEngine(),
                                _storageProvider);
                            return Result.SkipReturn();
                        },
                        rid =>
                        {
                            _subjHighlightedChannel.OnNext(rid);
                            return Result.SkipReturn();
                        }));
                // The skip results are discarded and errors are only logged, so this subscription
                // serves only to keep the observers running.
                return processorResult.Subscribe(_ => { }, e => LoggerEx.Log(e));
            }
        }

        protected override void Dispose(bool disposing)
        {
            // When called from a finalizer nothing is released; only an explicit Dispose releases
            // the delayed-request subscription.
            if (!disposing) return;
            _disposables.Dispose();
        }
    }
}
