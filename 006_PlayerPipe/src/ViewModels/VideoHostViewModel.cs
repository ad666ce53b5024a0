/*
 * View model for one channel's video host: dependency properties that the view binds for channel
 * name, paid state, the channel link and the idle, disabled and no-signal overlays, plus
 * subject-backed commands that the view invokes. Start turns the input observables into property
 * updates and returns them merged into one Result stream. The context menu is rebuilt each time
 * either the permission list or the externally appended menu items change; CombineLatest joins the
 * two and the rebuild runs on the synchronization context captured in Start. Permissions decide
 * which common entries appear, while the external items add the archive and live-view entries.
 */
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui.Types;
using Ixnotro.Core.Interfaces.Permissions;
using Loggers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using UtilsCommon;
using UtilsDisposables;
using UtilsIPC;
using UtilsWpf;
using Result = Player.Results.VideoHostViewModel.Result;

namespace Player.Pipe.ViewModels;

internal class  VideoHostViewModel: DependencyObject
{
    public static readonly DependencyProperty ShowNoSignalProperty = PropDpEx.Register(nameof(ShowNoSignal));
    public static readonly DependencyProperty PaidChannelProperty = PropDpEx.Register(nameof(PaidChannel));
    public static readonly DependencyProperty OpenChannelLinkProperty = PropDpEx.Register(nameof(OpenChannelLink));
    public static readonly DependencyProperty ChannelNameProperty = PropDpEx.Register(nameof(ChannelName));
    public static readonly DependencyProperty ChannelIdProperty = PropDpEx.Register(nameof(ChannelId));

    public static readonly DependencyProperty ShowIdleProperty = PropDpEx.Register(nameof(ShowIdle));
    public static readonly DependencyProperty ShowDisabledProperty = PropDpEx.Register(nameof(ShowDisabled));

    public bool ShowIdle { get => (bool)GetValue(ShowIdleProperty); set => SetValue(ShowIdleProperty, value); }
    public bool ShowDisabled { get => (bool)GetValue(ShowDisabledProperty); set => SetValue(ShowDisabledProperty, value); }
    public string ChannelId { get => (string)GetValue(ChannelIdProperty); set => SetValue(ChannelIdProperty, value); }
    public string ChannelName { get => (string)GetValue(ChannelNameProperty); set => SetValue(ChannelNameProperty, value); }
    public bool ShowNoSignal { get => (bool)GetValue(ShowNoSignalProperty); set => SetValue(ShowNoSignalProperty, value); }
    public bool PaidChannel { get => (bool)GetValue(PaidChannelProperty); set => SetValue(PaidChannelProperty, value); }
    public string OpenChannelLink { get => (string)GetValue(OpenChannelLinkProperty); set => SetValue(OpenChannelLinkProperty, value); }

    public IObservableCommand<Unit> ObserveInfo { get; }
    public IObservableCommand<Unit> ObserveRemove { get; }
    public IObservableCommand<Unit> ObserveAnalyticsProfiles { get; }
    public IObservableCommand<Unit> ObserveCalibrate { get; }
    public IObservableCommand<Unit> ObserveHeatmap { get; }
    public IObservableCommand<Unit> ObserveRecordingSettings { get; }
    public IObservableCommand<Unit> ObserveEventsSettings { get; }
    public IObservableCommand<string> OnDropCommand { get; }
    public IObservableCommand<Unit> ShowHideMetadataCommand { get; }
    public IObservableCommand<Guid> ShowVideoArchiveCommand { get; }
    public IObservableCommand<Unit> ExtendReduceCommand { get; }
    public FastObservableCollection<MenuItemViewModel> MenuItems { get; }
    public RecordingNotifyViewModel RecordingNotifyViewModel { get; }

    private readonly string _baseEnableLink;
    private readonly string _baseLink;

    private bool _showMetadata = true;
    /// <summary>
    /// A replay of size 1 keeps the latest external items, so CombineLatest in Start still receives
    /// them if AppendMenuItems ran before subscription; no menu is built until at least one array
    /// has been appended.
    /// </summary>
    private ISubject<MenuItemModel[]> _subjExternalMenuItems = new ReplaySubject<MenuItemModel[]>(1);

    /// <summary>
    /// Permission flags not listed here produce no menu entry.
    /// </summary>
    private readonly IReadOnlyDictionary<LocationPermissionFlags, string> _menuPermissionsMap = new Dictionary<LocationPermissionFlags, string>()
    {
        { LocationPermissionFlags.Calibration, "Calibration" },
        { LocationPermissionFlags.ChannelSettings, "ChannelSettings" },
        { LocationPermissionFlags.Recording, "Recording" },
        { LocationPermissionFlags.Snapshots, "Snapshots" },
        { LocationPermissionFlags.HeatMap, "HeatMap" },
        { LocationPermissionFlags.AnalyticsProfiles, "AnalyticsProfiles" },
    };

    /// <summary>
    /// Sort rank for menu names; lower ranks come first.
    /// </summary>
    private readonly IReadOnlyDictionary<string, int> _menuOrderMap = new Dictionary<string, int>()
    {
        { "ChannelSettings", 1 },
        { "ArchiveViewer", 2 },
        { "Recording", 4 },
        { "Snapshots", 5 },
        { "Calibration", 6 },
        { "HeatMap", 7 },
        { "AnalyticsProfiles", 8 },
        { "RemoveChannel", 9 },
    };


    /// <summary>
    /// RemoveChannel has no entry because its item is built directly with ObserveRemove.
    /// </summary>
    private readonly IReadOnlyDictionary<string, ICommand> _menuCommandMap;

    /// <summary>
    /// TryFindResource returns null for a missing key, and the null-conditional then leaves the
    /// link null.
    /// </summary>
    public VideoHostViewModel(string chanId, IObservable<RecordingStatusModel> obsRecState)
    {
        ChannelId = chanId;
        _baseEnableLink = Application.Current.TryFindResource("OpenLocationsBaseUri")?.ToString();
        _baseLink = Application.Current.TryFindResource("CloudBaseUriLicense")?.ToString();

        ShowNoSignal = false; ;
        // Default link until the paid state arrives in Start.
        OpenChannelLink = _baseEnableLink;
        RecordingNotifyViewModel = new RecordingNotifyViewModel(obsRecState);

        ObserveEventsSettings = new SubjectCommand<Unit>();
        ObserveRecordingSettings = new SubjectCommand<Unit>();
        ObserveCalibrate = new SubjectCommand<Unit>();
        ObserveHeatmap = new SubjectCommand<Unit>();
        ObserveInfo = new SubjectCommand<Unit>();
        ObserveRemove = new SubjectCommand<Unit>();
        ObserveAnalyticsProfiles = new SubjectCommand<Unit>();
        OnDropCommand = new SubjectCommand<string>();
        ExtendReduceCommand = new SubjectCommand<Unit>();
        ShowHideMetadataCommand = new SubjectCommand<Unit>();
        ShowVideoArchiveCommand = new SubjectCommand<Guid>();

        // Built after the commands are created, because the dictionary stores their current
        // instances.
        _menuCommandMap = new Dictionary<string, ICommand>()
        {
            { "ChannelSettings", ObserveInfo },
            { "ArchiveViewer", ShowVideoArchiveCommand},
            { "Recording", ObserveRecordingSettings },
            { "Snapshots", ObserveEventsSettings },
            { "Calibration", ObserveCalibrate },
            { "HeatMap", ObserveHeatmap },
            { "AnalyticsProfiles", ObserveAnalyticsProfiles }
        };

        MenuItems = new FastObservableCollection<MenuItemViewModel>();
    }

    internal void SetIdle(bool i)
    {
        ShowIdle = i;
    }

    /// <summary>
    /// Also called at the end of SetMenu, so a freshly rebuilt Calibration entry gets the current
    /// disabled state.
    /// </summary>
    public void SetDisabled(bool disabled)
    {
        ShowDisabled = disabled;
        var célibrationItem = MenuItems.FirstOrDefault(mi => mi is { NameRes: "Calibration" });

        if (célibrationItem == null)
            return;

        célibrationItem.Disabled = disabled;
    }

    public IObservable<Result> Start(IObservable<bool> observePaid,
        IObservable<LocationPermissionFlags[]> obsPermissions,
        IObservable<string> observeChannelId,
        IObservable<string> observeChannelName)
    {
        var obsChannelName = observeChannelName
                            .DoSafe(it => { ChannelName = it; }, e => e.Log());

        // ObserveOn uses the SynchronizationContext current when Start runs, so calling Start on
        // the UI thread makes SetMenu change the bound MenuItems collection there.
        var obsMenuPerm = obsPermissions.CombineLatest(_subjExternalMenuItems, (perm, menuItems) =>
                                            new { perm, menuItems })
            .ObserveOn(SynchronizationContext.Current)
            .Select(it =>
            {
                SetMenu(it.menuItems, it.perm);
                return Result.SkipReturn();
            }, e => e.Log());

        // Flips on every command invocation; StartWith emits the initial true, so the sequence
        // runs true, false, true as the command fires twice.
        var _obsShowHideMeta = ShowHideMetadataCommand.Select(_ =>
        {
            _showMetadata = !_showMetadata;
            return _showMetadata;
        }).StartWith(_showMetadata);

        var obsRecordingState = RecordingNotifyViewModel.Start();

        // CombineLatest emits only after both the id and the paid flag have produced a value; a
        // paid channel with id 42 gets the enable link with "?ch=42" appended, any other gets the
        // license link.
        var obsChangePaid = observeChannelId.CombineLatest(observePaid, (id, ispaid) => new { id, ispaid })
                                             .DoSafe(i =>
                                             {
                                                 if (i.ispaid)
                                                     OpenChannelLink = $"{_baseEnableLink}?ch={i.id}";
                                                 else
                                                     OpenChannelLink = _baseLink;

                                                 PaidChannel = i.ispaid;
                                             }, e => e.Log());

        return Result.Merge(obsMenuPerm,
                            obsChannelName.Select(_ => Result.SkipReturn()),
                            obsChangePaid.Select(_ => Result.SkipReturn()),
                            obsRecordingState.Select(_ => Result.SkipReturn()),
                            _obsShowHideMeta.Select(Result.ReturnWithShowMetadata));
    }

    /// <summary>
    /// Permission-gated entries with their icon resource keys; SetMenu filters them by the required
    /// names.
    /// </summary>
    private MenuItemModel[] GetComon()
    {
        return new MenuItemModel[]
        {
            new MenuItemModel(Guid.Empty, "ChannelSettings", "SettingsI"),
            new MenuItemModel(Guid.Empty, "Recording", "RecordingMenuIcon"),
            new MenuItemModel(Guid.Empty, "Snapshots", "SnapIcon"),
            new MenuItemModel(Guid.Empty, "Calibration", "CalibrationIcon"),
            new MenuItemModel(Guid.Empty, "HeatMap", "HeatmapIcon"),
            new MenuItemModel(Guid.Empty, "AnalyticsProfiles", "AnalyticsProfilesIcon"),
        };
    }

    private void SetMenu(MenuItemModel[] items, LocationPermissionFlags[] permissions)
    {
        // Example: permissions [HeatMap, Calibration] map to "HeatMap" and "Calibration", ranks 7
        // and 6, giving ["Calibration", "HeatMap"].
        var requiredMenuNames = permissions
                                    .Select(i => _menuPermissionsMap.Get(i, null))
                                    .Where(m => m != null)
                                    .OrderBy(i => _menuOrderMap.Get(i))
                                    .ToList();

        // Cleared before rebuilding so entries are not duplicated across updates.
        MenuItems.ClearCollection();

        var allItems = GetComon();
        // Keeps only the common entries whose NameRes appears among the required names.
        var forceRange = allItems
                        .UpdateJoin(requiredMenuNames, i => i.NameRes, i => i)
                        .Common
                        .Select(i => i.Item1, e => e.Log())
                        .ToArray();

        var menu = new List<MenuItemViewModel>();

        var menuRemoveChan = new MenuItemViewModel(
                    Guid.Empty,
                    "RemoveChannel",
                    ObserveRemove,
                    Unit.Default,
                    "HideIcon");

        // Only the first external ArchiveViewer item is used; its Id serves both as the item id
        // and as the parameter passed to ShowVideoArchiveCommand.
        var menuItemArchives = items.FirstOrDefault(i => i.NameRes == "ArchiveViewer");
        MenuItemViewModel menuItemArchivesVm = null;

        if (menuItemArchives != null)
        {
            menuItemArchivesVm = new MenuItemViewModel(
                menuItemArchives.Id,
                "ArchiveViewer",
                ShowVideoArchiveCommand,
                menuItemArchives.Id,
                "ArchiveMenuIcon");
        }

        var menuExtendLiveView = new MenuItemViewModel(
            Guid.Empty,
            "TExtendLiveView",
            ExtendReduceCommand,
            Unit.Default,
            "ExtendLiveViewIcon");

        var menuReduceLiveView = new MenuItemViewModel(
            Guid.Empty,
            "TReduceLiveView",
            ExtendReduceCommand,
            Unit.Default,
            "ReduceLiveViewIcon");

        var isExtendShow = items.Any(i => i.NameRes == "TExtendLiveView");
        var isReduceShow = items.Any(i => i.NameRes == "TReduceLiveView");

        if (menuItemArchivesVm != null)
        {
            menu.Add(menuItemArchivesVm);
            // A null entry follows the archive item, splitting it from the permission-based
            // entries.
            menu.Add(null);
        }

        var resultitems = forceRange.Select(i =>
                                        new MenuItemViewModel(
                                            Guid.Empty,
                                            i.NameRes,
                                            _menuCommandMap.Get(i.NameRes),
                                            Unit.Default,
                                            i.IconRes));

        menu.AddRange(resultitems);
        // Another null entry splits the permission-based entries from the live-view and remove
        // entries.
        menu.Add(null);

        // Extend and reduce appear only when the external items name them, and both invoke
        // ExtendReduceCommand.
        if (isExtendShow)
            menu.Add(menuExtendLiveView);

        if (isReduceShow)
            menu.Add(menuReduceLiveView);

        // RemoveChannel is added on every rebuild, whatever the permissions, and is always last.
        menu.Add(menuRemoveChan);
        MenuItems.AddRange(menu);
        SetDisabled(ShowDisabled);
    }

    /// <summary>
    /// Feeds the replay subject; the menu is rebuilt once permissions have also produced a value.
    /// </summary>
    public void AppendMenuItems(MenuItemModel[] items)
    {
        _subjExternalMenuItems.OnNext(items);
    }
}
