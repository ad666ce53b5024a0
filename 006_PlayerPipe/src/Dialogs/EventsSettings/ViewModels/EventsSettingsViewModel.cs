/*
 * View model for the snapshot storage dialog. It shows the snapshot archive size, one selectable
 * entry per event type, an activation link and an Apply availability flag, and it turns Apply or
 * Cancel into a result. Start subscribes the config, permission and user channel inputs only for
 * their side effects on the bound properties. A local variable keeps the latest config, so Apply
 * can build a new config from it and from the edited values.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using Ixnotro.Common.Models;
using Ixnotro.Storage.Configs;
using Loggers;
using Player.Results;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using static Player.Results.EventsSettingsViewModel;
using static Player.Results.EventsSettingsViewModel.Result;
using Unit = System.Reactive.Unit;

namespace Player.Pipe.Dialogs.EventsSettings.ViewModels;

internal class EventsSettingsViewModel : DependencyObject
{
    public static readonly DependencyProperty ArchiveSizeProperty = PropDpEx.Register("ArchiveSize");
    public static readonly DependencyProperty IsAvailableProperty = PropDpEx.Register("IsAvailable");

    public static readonly DependencyProperty ActivateLinkProperty = PropDpEx.Register("ActivateLink");

    private readonly string _channelId;

    public EventsSettingsViewModel(string channelId)
    {
        _channelId = channelId;
        // Lists every EventTypeModels value except the seven filtered out below, each wrapped in
        // an EventTypeViewModel.
        EventsTypes = new ObservableCollection<EventTypeViewModel>(
            Enum.GetValues(typeof(EventTypeModels)).OfType<EventTypeModels>()
                .Where(i => i != EventTypeModels.Assembled)
                .Where(i => i != EventTypeModels.Posture)
                .Where(i => i != EventTypeModels.Detect3D)
                .Where(i => i != EventTypeModels.AssemblingSection)
                .Where(i => i != EventTypeModels.AGLASSpeedMark)
                .Where(i => i != EventTypeModels.AGLASSpeedManoeuvre)
                .Where(i => i != EventTypeModels.AGLASDepthEvent)
                .Select(i => new EventTypeViewModel(i))
        );

        ApplyCommand = new SubjectCommand<object>();
        CancelCommand = new SubjectCommand<object>();
    }

    public int ArchiveSize
    {
        get => (int)GetValue(ArchiveSizeProperty);
        set => SetValue(ArchiveSizeProperty, value);
    }

    public bool IsAvailable
    {
        get => (bool)GetValue(IsAvailableProperty);
        set => SetValue(IsAvailableProperty, value);
    }

    public string ActivateLink
    {
        get => (string)GetValue(ActivateLinkProperty);
        set => SetValue(ActivateLinkProperty, value);
    }

    public IObservableCommand<object> ApplyCommand { get; }
    public IObservableCommand<object> CancelCommand { get; }

    public ObservableCollection<EventTypeViewModel> EventsTypes { get; }

    private void Match(ChannelStorageConfigModel done, Unit cancel)
    {
    }

    public IObservable<Result> Start(
        IObservable<ChannelStorageConfigModel> observable,
        IObservable<int> obsPermission,
        IObservable<string> userChannelID
    )
    {
        // A missing resource gives an empty base URI rather than null.
        var baseUri = Application.Current.TryFindResource("OpenLocationsBaseUri")?.ToString() ?? "";

        // For base URI B, channel 7 and user channel ID u1, the link becomes B?ch=7_u1. StartWith
        // sets the bare base URI first, before any user channel ID arrives.
        var obsActive = userChannelID.Select(i => baseUri + "?ch=" + _channelId + "_" + i, e => e.Log())
            .StartWith(baseUri)
            .DoSafe(it => ActivateLink = it, e => e.Log());

        var permissionsDisposable = obsPermission
            .DoSafe(i =>
            {
                // Any positive permission value enables Apply; zero or a negative value clears
                // IsAvailable and disables it.
                IsAvailable = i > 0;
                (ApplyCommand as SubjectCommand<object>).SetCanExecute(IsAvailable);
            }, e => e.Log());

        // Shared between the config handler and the Apply mapping; it holds the most recent config
        // and stays null until one arrives.
        ChannelStorageConfigModel currentConf = null;
        var fromConfig = observable.DoSafe(it =>
        {
            currentConf = it;

            ArchiveSize = currentConf.SnapshotArchiveSize;

            EventsTypes.ForEach(i =>
                {
                    // An event type is selected only if the config lists it, so types absent from
                    // a new config are deselected.
                    i.Selected = currentConf.EventsTypesToStore.Any(e => i.Etype == e);
                },
                e => e.Log()
            );
        }, e => e.Log());

        // The three input streams map to SkipReturn, so they run only for their side effects and
        // only while this merged sequence is subscribed. Apply reads currentConf at the moment it
        // fires.
        return Merge(
            permissionsDisposable.Select(_ => SkipReturn()),
            obsActive.Select(_ => SkipReturn()),
            fromConfig.Select(_ => SkipReturn()),
            ApplyCommand.Select(_ => ReturnWithDone(GetConfigModel(currentConf))),
            CancelCommand.Select(_ => ReturnWithCancel(Unit.Default))
        );
    }

    /// <summary>
    /// Builds the config to save: the snapshot archive size and the selected event types come from
    /// the dialog, while video size, video path, snapshots path and the remove-media flag are
    /// copied from old.
    /// </summary>
    private ChannelStorageConfigModel GetConfigModel(ChannelStorageConfigModel old)
    {
        var currentEvents = EventsTypes.Where(i => i.Selected)
            .Select(i => i.Etype)
            .ToArray();
        var newConf = new ChannelStorageConfigModel(
            old.VideoArchiveSize,
            ArchiveSize,
            currentEvents,
            old.VideoArchivePath,
            old.SnapshotsArchivePath,
            old.RemoveMediaOnDelete
        );
        return newConf;
    }
}

/// <summary>
/// Bindable entry for one event type; NameResKey is the enum member's name as text, and Selected
/// marks whether the type is stored.
/// </summary>
internal class EventTypeViewModel : DependencyObject
{
    public static readonly DependencyProperty SelectedProperty = PropDpEx.Register("Selected");

    public EventTypeViewModel(EventTypeModels etype)
    {
        Etype = etype;
        NameResKey = etype.ToString();
    }

    public EventTypeModels Etype { get; }

    public bool Selected
    {
        get => (bool)GetValue(SelectedProperty);
        set => SetValue(SelectedProperty, value);
    }

    public string NameResKey { get; }
}
