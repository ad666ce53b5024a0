/*
 * Drives the tile and context menu for one video channel in a service-channels panel. It copies
 * player state, license, channel name, permissions and recording status into WPF dependency
 * properties. Start wires these inputs into observables whose side effects update the properties,
 * mostly after hopping to the captured UI synchronization context. It merges them with every
 * command into one Result stream for the caller to subscribe to. Menus are rebuilt from permission
 * flags through CreateMenuItems, and UpdateMenu keeps the Calibration item's Disabled flag in step
 * with the player state. Ending the Result stream clears the player's wait flag and disposes the
 * eager permission subscription.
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
using System.Windows.Media.Imaging;
using Ixnotro.Common;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui.Types;
using Ixnotro.Core.Interfaces.Permissions;
using Ixnotro.Core.Interfaces.Records;
using DravoDor.Configs;
using DravoDor.PanelServiceChannels.Models;
using ValvoNia.Interfaces.Types;
using Ixnotro.Core.Interfaces;
using Ixnotro.Resources.Defines;
using DravoDor.Utils;
using Loggers;
using Player.Interfaces;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using Result = DravoDor.Results.ServiceChannelViewModel.Result;
using VideoPanelConfigModel = DravoDor.Configs.PanelVideoChannelsConfig.VideoPanelConfigModel;

namespace DravoDor.PanelServiceChannels.ViewModels
{
    /// <summary>
    /// A DependencyObject may only be read or written on the thread that created it, so most
    /// pipelines in Start move to SynchronizationContext.Current before they set these properties.
    /// </summary>
    public class ServiceChannelViewModel : DependencyObject
    {
        /// <summary>
        /// Each property is registered under the same name as its CLR wrapper further down, and the
        /// wrapper only forwards to GetValue and SetValue.
        /// </summary>
        public static readonly DependencyProperty RecordingStateProperty = PropDpEx.Register<RecordingNotifyStates>("RecordingState");
        public static readonly DependencyProperty LoadingProperty = PropDpEx.Register<bool>("Loading");
        public static readonly DependencyProperty PaidChannelProperty = PropDpEx.Register<bool>("PaidChannel");
        public static readonly DependencyProperty OpenChannelLinkProperty = PropDpEx.Register<string>("OpenChannelLink");
        public static readonly DependencyProperty ChannelNameProperty = PropDpEx.Register<string>("ChannelName");

        /// <summary>
        /// NoSignal passes an explicit default of false, while the other registrations keep
        /// whatever default Register supplies.
        /// </summary>
        public static readonly DependencyProperty NoSignalProperty = PropDpEx.Register<bool>("NoSignal", false);
        public static readonly DependencyProperty IsOnLiveProperty = PropDpEx.Register<bool>("IsOnLive");
        public static readonly DependencyProperty DisabledProperty = PropDpEx.Register<bool>("Disabled");

        public static readonly DependencyProperty SnapshotProperty = PropDpEx.Register<BitmapSource>("Snapshot");
        /// <summary>
        /// Holds the latest snapshot source pushed by Start, so ObserveSnapshot follows it through
        /// Switch and drops an older source once a new one arrives. A subscriber that arrives
        /// before Start receives nothing until Start pushes a source.
        /// </summary>
        private ISubject<IObservable<byte[]>> _subjSnapshot = new ReplaySubject<IObservable<byte[]>>(1);
        /// <summary>
        /// Works like _subjSnapshot: it holds the latest password-request projection, which
        /// ObserveAuthorizationRequest switches to.
        /// </summary>
        private ISubject<IObservable<bool>> _subjAuthorizationRequest = new ReplaySubject<IObservable<bool>>(1);
        /// <summary>
        /// Gates snapshot frames in Start: frames pass only while this reports Armed.
        /// </summary>
        private readonly Clutch _clutch = new Clutch();
        /// <summary>
        /// Base address for the per-channel link used when the license is logged in; it stays null
        /// if the resource is absent.
        /// </summary>
        private readonly string _baseEnableLink;
        /// <summary>
        /// Link used when the license is not logged in; it stays null if the resource is absent.
        /// </summary>
        private readonly string _baseLink;
        private readonly IVideoChannel _videoChan;
        /// <summary>
        /// Scheduler for the snapshot and analytics stages before they hop to the UI context.
        /// </summary>
        private readonly IScheduler _ctx;

        /// <summary>
        /// Each permission flag maps to one MenuItemViewModel built once in the constructor, so
        /// every menu rebuild reuses the same instances and their Disabled state.
        /// </summary>
        private readonly IReadOnlyDictionary<LocationPermissionFlags, MenuItemViewModel> _flagsMap;

        /// <summary>
        /// Ranks menu items by NameRes; only items taken from _flagsMap go through this ordering in
        /// CreateMenuItems.
        /// </summary>
        private readonly IReadOnlyDictionary<string, int> _menuOrderMap;

        public ServiceChannelViewModel(IVideoChannel videoChan, IScheduler ctx)
        {
            // TryFindResource returns null for a missing key, and the ?. keeps the field null in
            // that case. Application.Current must exist, so the object must be built inside a
            // running WPF application.
            _baseEnableLink = Application.Current.TryFindResource("OpenLocationsBaseUri")?.ToString();
            _baseLink = Application.Current.TryFindResource("CloudBaseUriLicense")?.ToString();
            _videoChan = videoChan;
            _ctx = ctx;
            // Copied once, so later changes on the channel are not reflected here.
            CreationTime = videoChan.CreationTime;

            DeleteChannelCommand = new SubjectCommand<object>();
            AddToViewCommand = new SubjectCommand<object>();
            RemoveFromViewCommand = new SubjectCommand<object>();
            OpenInfoCommand = new SubjectCommand<object>();
            OpenCalibrationCommand = new SubjectCommand<object>();
            OpenHeatmapCommand = new SubjectCommand<object>();
            ObserveAnalyticsProfiles = new SubjectCommand<object>();
            ObserveRecordingSettings = new SubjectCommand<object>();
            ObserveEventsSettings = new SubjectCommand<object>();
            GetSnapshotCommand = new SubjectCommand<object>();
            HighlightCommand = new SubjectCommand<bool>();
            SetCredentialsCommand = new SubjectCommand<Credentials>();
            ShowStatisticsCommand = new SubjectCommand<Guid>();
            InitialSnapshotCommand = new SubjectCommand<Unit>();

            MenuItems = new FastObservableCollection<MenuItemViewModel>();

            // For example, a Settings permission yields the ChannelSettings item, which executes
            // OpenInfoCommand with Unit.Default as its parameter.
            _flagsMap = new Dictionary<LocationPermissionFlags, MenuItemViewModel>
                        {
                            [LocationPermissionFlags.Settings] =
                                new MenuItemViewModel(Guid.Empty, "ChannelSettings", OpenInfoCommand, Unit.Default, "SettingsI"),
                            [LocationPermissionFlags.Recording] =
                                new MenuItemViewModel(Guid.Empty, "Recording", ObserveRecordingSettings, Unit.Default, "RecordingMenuIcon"),
                            [LocationPermissionFlags.Statistics] =
                                new MenuItemViewModel(Guid.Empty, "Snapshots", ObserveEventsSettings, Unit.Default, "SnapIcon"),
                            [LocationPermissionFlags.Calibration] =
                                new MenuItemViewModel(Guid.Empty, "Calibration", OpenCalibrationCommand, Unit.Default, "CalibrationIcon"),
                            [LocationPermissionFlags.Observing] =
                                new MenuItemViewModel(Guid.Empty, "HeatMap", OpenHeatmapCommand, Unit.Default, "HeatmapIcon"),
                            [LocationPermissionFlags.Computing] =
                                new MenuItemViewModel(Guid.Empty, "AnalyticsProfiles", ObserveAnalyticsProfiles, Unit.Default, "AnalyticsProfilesIcon")
                        };

            // For example, flags [Observing, Settings] give HeatMap rank 6 and ChannelSettings
            // rank 0, so ChannelSettings is listed first.
            _menuOrderMap = new Dictionary<string, int>
                            {
                                ["ChannelSettings"] = 0,
                                ["ArchiveViewer"] = 1,
                                ["Recording"] = 3,
                                ["Snapshots"] = 4,
                                ["Calibration"] = 5,
                                ["HeatMap"] = 6,
                                ["AnalyticsProfiles"] = 7,
                                ["RemoveChannel"] = 8
                            };
        }

        private void Match(Id<ICoreChannelConfigModel> delete, Id<ICoreChannelConfigModel> addToView, Id<ICoreChannelConfigModel> removeFromView,
                           SettingsModel showSettings, ChanIdValueRecord<bool> highlighted, Credentials setCredentials,
                           ChanIdValueRecord<Guid> showStatistics)
        {
        }

        /// <summary>
        /// Copies Disabled onto the first item named Calibration. It does nothing when that item is
        /// absent, which happens when there is no Calibration permission.
        /// </summary>
        private void UpdateMenu()
        {
            // The ?. is needed because the collection holds null separator entries.
            var menuItem = MenuItems.FirstOrDefault(mi => mi?.NameRes == "Calibration");
            if(menuItem == null)
                return;
            menuItem.Disabled = Disabled;
        }

        /// <summary>
        /// Branches on the IsOnLive property, which both callers assign just before the call. With
        /// IsOnLive true and p = [Calibration, Settings], the result is [RemoveChannel, null,
        /// ChannelSettings, Calibration, null]. An empty p, or flags with no map entry, yield only
        /// the show/hide item.
        /// </summary>
        private MenuItemViewModel[] CreateMenuItems(bool inOnLive, LocationPermissionFlags[] p)
        {
            var res = new List<MenuItemViewModel>();
            if(IsOnLive)
                res.Add(new MenuItemViewModel(Guid.Empty, "RemoveChannel", RemoveFromViewCommand, Unit.Default, "HideIcon"));
            else
                res.Add(new MenuItemViewModel(Guid.Empty, "AddCameraToView", AddToViewCommand, Unit.Default, "ShowIcon"));

            // Flags without an entry in _flagsMap become null and are dropped. The rest are sorted
            // by their rank in _menuOrderMap, and a name missing from that map ranks 0.
            var temp = p.Select(i => _flagsMap.Get(i, null),
                                e => LoggerEx.Log(e))
                        .Where(i => i != null,
                               e => LoggerEx.Log(e))
                        .OrderBy(i => _menuOrderMap.Get(i.NameRes, 0))
                        .ToList();
            // Separators are added only when at least one permission item follows the show/hide
            // entry.
            if(temp.Any())
            {
                // The trailing null lets later appended items, such as DeleteChannel, sit below a
                // separator.
                temp.Add(null); //separator
                res.Add(null); //separator
                res.AddRange(temp);
            }

            return res.ToArray();
        }

        public bool IsOnLive
        {
            get => (bool)GetValue(IsOnLiveProperty);
            set => SetValue(IsOnLiveProperty, value);
        }

        public bool Disabled
        {
            get => (bool)GetValue(DisabledProperty);
            set => SetValue(DisabledProperty, value);
        }

        public string ChannelName
        {
            get => (string)GetValue(ChannelNameProperty);
            set => SetValue(ChannelNameProperty, value);
        }

        public RecordingNotifyStates RecordingState
        {
            get => (RecordingNotifyStates)GetValue(RecordingStateProperty);
            set => SetValue(RecordingStateProperty, value);
        }

        public bool Loading
        {
            get => (bool)GetValue(LoadingProperty);
            set => SetValue(LoadingProperty, value);
        }

        public bool PaidChannel
        {
            get => (bool)GetValue(PaidChannelProperty);
            set => SetValue(PaidChannelProperty, value);
        }

        public string OpenChannelLink
        {
            get => (string)GetValue(OpenChannelLinkProperty);
            set => SetValue(OpenChannelLinkProperty, value);
        }

        public bool NoSignal
        {
            get => (bool)GetValue(NoSignalProperty);
            set => SetValue(NoSignalProperty, value);
        }

        /// <summary>
        /// The string form of CoreChannelId, which comes straight from the wrapped channel.
        /// </summary>
        public string ChannelId => this.CoreChannelId.ToString();
        public Id<ICoreChannelConfigModel> CoreChannelId => _videoChan.Id;

        public IObservableCommand<object> GetSnapshotCommand { get; }
        public IObservableCommand<object> DeleteChannelCommand { get; }
        public IObservableCommand<object> AddToViewCommand { get; }
        public IObservableCommand<object> RemoveFromViewCommand { get; }
        public IObservableCommand<object> OpenInfoCommand { get; }
        public IObservableCommand<object> OpenCalibrationCommand { get; }
        public IObservableCommand<object> ObserveRecordingSettings { get; }
        public IObservableCommand<object> ObserveEventsSettings { get; }
        public IObservableCommand<object> OpenHeatmapCommand { get; }
        public IObservableCommand<object> ObserveAnalyticsProfiles { get; }
        public IObservableCommand<bool> HighlightCommand { get; }
        public IObservableCommand<Credentials> SetCredentialsCommand { get; }
        public IObservableCommand<Guid> ShowStatisticsCommand { get; }
        public IObservableCommand<Unit> InitialSnapshotCommand { get; }
        public FastObservableCollection<MenuItemViewModel> MenuItems { get; }
        /// <summary>
        /// Each subscription switches to whichever snapshot source Start pushed last.
        /// </summary>
        public IObservable<byte[]> ObserveSnapshot => _subjSnapshot.Switch();
        public IObservable<bool> ObserveAuthorizationRequest => _subjAuthorizationRequest.Switch();
        /// <summary>
        /// The replay buffer of one gives a late subscriber the most recent analytics model at
        /// once.
        /// </summary>
        public IObservable<AnalyticsModel> ObserveAnalytics => _subjAnalytics;
        public DateTime CreationTime { get; }

        /// <summary>
        /// Must be called on the UI thread, since it captures SynchronizationContext.Current and
        /// sets Loading directly. Most stages run only once the returned stream is subscribed. The
        /// subject pushes, the permission subscription and the isFirst schedule take effect
        /// immediately.
        /// </summary>
        public IObservable<Result> Start(bool isFirst,
                                         MenuItemModel[] items,
                                         IObservable<LocationPermissionFlags[]> obsPermissions,
                                         IObservable<VideoPanelConfigModel> observeVideoPanelConfig,
                                         IObservable<LightLicense> observeLicense,
                                         IObservable<string> observeChannelName,
                                         IObservable<RecordingStatusModel> obsRecStates)
        {
            // Collects the eager permission subscription so the finally block can dispose it.
            var disp = new CompositeTrack();

            // The player waits for this flag before a new channel's first-run setup; the finally
            // below switches it off again.
            _videoChan.SetWainWindowOn(true);

            // Frames are read on _ctx, and each wrapper is released right after its value is
            // taken. Release happens before the clutch filter, so dropped frames are released too.
            // Every frame that passes clears Loading on the UI context.
            _subjSnapshot.OnNext(_videoChan.ObserveSnapshot
                                           .ObserveOnSafe(_ctx)
                                           .Select(it =>
                                                   {
                                                       var c = it.Value;
                                                       it.Release();
                                                       return c;
                                                   })
                                           .Where(c => _clutch.Armed)
                                           .ObserveOnSafe(SynchronizationContext.Current)
                                           .DoSafe(c => Loading = false,
                                                   e => LoggerEx.Log(e)));

            // Shared by the authorization projection and errorObs, and marshalled to the UI
            // context so both can set dependency properties.
            var obsPlayerState = _videoChan.ObservePlayerState
                                           .ObserveOnSafe(SynchronizationContext.Current)
                                           .ReplayShare();

            // Emits true while the player state is PasswordRequest and false for any other state.
            _subjAuthorizationRequest.OnNext(obsPlayerState.Select(it => it.State.State == EVideoState.PasswordRequest));

            // Each state sets NoSignal from the error flag and Disabled from the Disabled state,
            // then resyncs the Calibration menu item.
            var errorObs = obsPlayerState.Select(i =>
                                                 {
                                                     NoSignal = i.State.Error;
                                                     Disabled = i.State.State == EVideoState.Disabled;
                                                     // Without this, a disabled channel would keep
                                                     // Loading true until a snapshot frame cleared it.
                                                     if(Disabled)
                                                         Loading = false;
                                                     UpdateMenu();
                                                     return NoSignal;
                                                 },
                                                 e => LoggerEx.Log(e));

            // The returned model and the live updates are merged, and each one is logged with its
            // trip-wire count before reaching _subjAnalytics on _ctx.
            var obsAnalyticsReturnModel = _videoChan.ReturnAnalyticsModel()
                                                    .Do(am => LoggerEx.LogDebug1($"LINES (return):  {am.TripWires?.Length}"));
            var obsAnalyticsModel = _videoChan.ObserveAnalyticsModel
                                              .Do(am => LoggerEx.LogDebug1($"LINES (observe):  {am.TripWires?.Length}"));
            var analyticsObs = obsAnalyticsReturnModel.Merge(obsAnalyticsModel)
                                                      .ObserveOnSafe(_ctx)
                                                      .DoSafe(model => _subjAnalytics.OnNext(model),
                                                              e => LoggerEx.Log(e));

            // No thread hop is made here, so the source must emit on the UI thread for the
            // dependency property write to succeed.
            var channelNameObs = observeChannelName.DoSafe(it => ChannelName = it,
                                                           e => LoggerEx.Log(e));

            var licenseObs = observeLicense.ObserveOnSafe(SynchronizationContext.Current)
                                           .DoSafe(lic =>
                                                   {
                                                       // When logged in, the link is the enable base
                                                       // address with a ch query built from the channel and
                                                       // license ids by UpdateId, in the form base?ch=id.
                                                       // Otherwise the plain license link is used.
                                                       if(lic.Logged)
                                                       {
                                                           var id = LightLicense.UpdateId(_videoChan.Id.Value, lic.Id);
                                                           OpenChannelLink = $"{_baseEnableLink}?ch={id}";
                                                       }
                                                       else
                                                           OpenChannelLink = _baseLink;
                                                   },
                                                   e => LoggerEx.Log(e));

            // PaidChannel is true only when the permission value is greater than the numeric value
            // of the Settings flag; a value equal to Settings gives false.
            var premiumObs = _videoChan.ObserveChanelPermission.ObserveOnSafe(SynchronizationContext.Current)
                                       .DoSafe(it => PaidChannel = it > (int)LocationPermissionFlags.Settings,
                                               e => LoggerEx.Log(e));

            // Take(1) means only the first InitialSnapshotCommand builds the menu from the
            // latest view config and permissions. Later executions are ignored.
            var initialSnapshotObs = InitialSnapshotCommand.Take(1)
                                                           .WithLatestFrom(Observable.CombineLatest(obsPermissions, observeVideoPanelConfig, (p, conf) => new { p, conf }), (_, item) => item)
                                                           .DoSafe(item =>
                                                                   {
                                                                       (AddToViewCommand as SubjectCommand<object>).SetCanExecute(CanAddToView(item.conf));
                                                                       // The same steps as the eager subscription below,
                                                                       // run once on the first InitialSnapshotCommand.
                                                                       IsOnLive = GetIsOnline(item.conf, _videoChan.Id);
                                                                       var menuItems = CreateMenuItems(IsOnLive, item.p);
                                                                       MenuItems.ReplaceCollection(menuItems);
                                                                   },
                                                                   e => LoggerEx.Log(e));



            // Set before wiring; it is cleared by the first snapshot frame that passes the clutch
            // or by a Disabled player state.
            Loading = true;
            // Subscribed eagerly, outside the returned stream. CombineLatest emits once both
            // inputs have a value and again on each change, and every emission rebuilds the menu
            // from scratch.
            Observable.CombineLatest(obsPermissions,
                                     observeVideoPanelConfig,
                                     (p, conf) => new { p, conf })
                      .Subscribe(item =>
                                 {
                                     (AddToViewCommand as SubjectCommand<object>).SetCanExecute(CanAddToView(item.conf));
                                     IsOnLive = GetIsOnline(item.conf, _videoChan.Id);
                                     var menuItems = CreateMenuItems(IsOnLive, item.p);
                                     MenuItems.ReplaceCollection(menuItems);

                                     // Each item is inserted at index 1, so the final order is
                                     // reversed. Items [A, B] give [toggle, B, A, ...].
                                     if(items.Length > 0)
                                     {
                                         // These items execute ShowStatisticsCommand with their
                                         // own Id, which becomes a ShowStatistics result.
                                         items.Select(it => new MenuItemViewModel(it.Id, it.NameRes, ShowStatisticsCommand, it.Id, it.IconRes),
                                                      e => LoggerEx.Log(e))
                                              .ForEach(i => MenuItems.Insert(1, i),
                                                       e => LoggerEx.Log(e));
                                     }

                                     // DeleteChannel depends on the Calibration permission and is
                                     // appended at the very end, after the trailing separator.
                                     if(item.p.Contains(LocationPermissionFlags.Calibration))
                                         MenuItems.Add(new MenuItemViewModel(Guid.Empty,
                                                                             "DeleteChannel",
                                                                             DeleteChannelCommand,
                                                                             Unit.Default,
                                                                             "TrashIcon"));
                                     // The rebuild may bring back the shared Calibration item, so
                                     // its Disabled flag is resynced with the current state.
                                     UpdateMenu();
                                 },
                                 e => LoggerEx.Log(e),
                                 disp);

            // Posted to the UI context rather than run inline, so it fires after Start returns and
            // the caller can subscribe first to receive the AddToView result.
            if(isFirst)
                Scheduler.Schedule(new SynchronizationContextScheduler(SynchronizationContext.Current),
                                   () => AddToViewCommand.Execute(CoreChannelId));

            // Recording notifications update RecordingState; the stream stays inside the merge so
            // it lives as long as the Result subscription.
            var recordingObs = RecordingNotifierObserver.ObserveRecordingNotify(obsRecStates)
                                                        .DoSafe(it => RecordingState = it,
                                                                e => LoggerEx.Log(e));

            // Side-effect streams map to SkipReturn, which keeps them subscribed without any
            // payload. Each command maps to a typed Result carrying CoreChannelId.
            // GetSnapshotCommand asks the channel for a fresh snapshot.
            return Result.Merge(analyticsObs.Select(_ => Result.SkipReturn(), e => LoggerEx.Log(e)),
                                channelNameObs.Select(_ => Result.SkipReturn(), e => LoggerEx.Log(e)),
                                licenseObs.Select(_ => Result.SkipReturn(), e => LoggerEx.Log(e)),
                                premiumObs.Select(_ => Result.SkipReturn(), e => LoggerEx.Log(e)),
                                initialSnapshotObs.Select(_ => Result.SkipReturn(), e => LoggerEx.Log(e)),
                                errorObs.Select(_ => Result.SkipReturn(), e => LoggerEx.Log(e)),
                                recordingObs.Select(_ => Result.SkipReturn(), e => LoggerEx.Log(e)),
                                GetSnapshotCommand.DoSafe(_ => _videoChan.RequestSnapshot(),
                                                          e => Logger.Log(e))
                                                  .Select(_ => Result.SkipReturn()),
                                HighlightCommand.Select(it => Result.ReturnWithHighlighted(new ChanIdValueRecord<bool>(CoreChannelId, it))),
                                AddToViewCommand.Select(c => Result.ReturnWithAddToView(CoreChannelId)),
                                RemoveFromViewCommand.Select(c => Result.ReturnWithRemoveFromView(CoreChannelId)),
                                OpenInfoCommand.Select(c => Result.ReturnWithShowSettings(new SettingsModel(CoreChannelId, SettingsType.Info))),
                                OpenCalibrationCommand.Select(c => Result.ReturnWithShowSettings(new SettingsModel(CoreChannelId, SettingsType.Calibration))),
                                OpenHeatmapCommand.Select(c => Result.ReturnWithShowSettings(new SettingsModel(CoreChannelId, SettingsType.Heatmap))),
                                ObserveAnalyticsProfiles.Select(c => Result.ReturnWithShowSettings(new SettingsModel(CoreChannelId, SettingsType.AnalyticsProfiles))),
                                ObserveRecordingSettings.Select(c => Result.ReturnWithShowSettings(new SettingsModel(CoreChannelId, SettingsType.Recording))),
                                ObserveEventsSettings.Select(c => Result.ReturnWithShowSettings(new SettingsModel(CoreChannelId, SettingsType.Events))),
                                DeleteChannelCommand.Select(c => Result.ReturnWithDelete(CoreChannelId)),
                                SetCredentialsCommand.Select(Result.ReturnWithSetCredentials),
                                ShowStatisticsCommand.Select(it => Result.ReturnWithShowStatistics(new ChanIdValueRecord<Guid>(CoreChannelId, it))))
                 .FinallySafe(() =>
                              {
                                  // Runs when the merged stream ends or its subscription is
                                  // disposed; it clears the wait flag and disposes the permission
                                  // subscription collected in disp.
                                  _videoChan.SetWainWindowOn(false);
                                  disp.Dispose(e => LoggerEx.Log(e));
                              },
                              e => LoggerEx.Log(e));
        }

        /// <summary>
        /// True while the panels laid out for conf number fewer than MaxAvailable. With 3 panels
        /// and a maximum of 4 the result is true; with 4 panels it is false.
        /// </summary>
        private static bool CanAddToView(VideoPanelConfigModel conf)
        {
            return LayoutFactory.Instance.GetPanels(conf).Length < LayoutFactory.Instance.MaxAvailable;
        }

        /// <summary>
        /// Asks the layout factory whether this channel is currently shown in the live layout of
        /// conf.
        /// </summary>
        private static bool GetIsOnline(VideoPanelConfigModel conf, Id<ICoreChannelConfigModel> id)
        {
            return LayoutFactory.Instance.GetCurrentOnLive(conf, id);
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this subject exists even though
        /// it is declared below the members that use it.
        /// </summary>
        private readonly ReplaySubject<AnalyticsModel> _subjAnalytics = new ReplaySubject<AnalyticsModel>(1);

        public BitmapSource Snapshot
        {
            get => (BitmapSource)GetValue(SnapshotProperty);
            set => SetValue(SnapshotProperty, value);
        }
    }
}
