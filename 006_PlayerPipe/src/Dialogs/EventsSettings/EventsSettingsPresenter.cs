/*
 * Shows the snapshot storage settings dialog for one channel and forwards an accepted change to
 * the settings host. Start binds a new view model to the dialog. It feeds the view model the
 * channel's storage config, the permission level and the user channel ID, all marshalled onto the
 * caller's synchronization context. The view model's outcome is mapped to Done or Cancel; on Done
 * the edited config is copied into a ChannelStorageModel and sent before the result is returned.
 * When the sequence ends, the dialog is closed and the config manager disposed.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using BrandContract;
using Ixnotro.Common.Models;
using Ixnotro.Common.Ui.Control;
using Ixnotro.Common.Ui.Interfaces;
using Ixnotro.Storage.Configs;
using Loggers;
using Player.Contracts;
using Player.Pipe.Dialogs.EventsSettings.Controls;
using Player.Pipe.Dialogs.EventsSettings.ViewModels;
using Player.Results;
using EventsSettingsViewModel = Player.Pipe.Dialogs.EventsSettings.ViewModels.EventsSettingsViewModel;
using UtilsCommon;
using UtilsDisposables;
using static Player.Results.EventsSettingsPresenter;
using static Player.Results.EventsSettingsPresenter.Result;

namespace Player.Pipe.Dialogs.EventsSettings;

internal class EventsSettingsPresenter
{
    private readonly string _channelId;
    private readonly IServiceResources serviceResources;

    public EventsSettingsPresenter(
        string channelId,
        IServiceResources serviceResources
    )
    {
        _channelId = channelId;
        this.serviceResources = serviceResources;
    }

    private void Match(Unit done, Unit cancel)
    {
    }

    public IObservable<Result> Start(
        IContentPresenter iPresenter,
        IObservable<int> observePermissions,
        IObservable<string> userChannelID,
        ISettingsManagerHost serviceHost
    )
    {
        // Collects the disposables created for this dialog; the finally step disposes it, which
        // releases the config manager below.
        var track = new CompositeTrack();

        var dialogWindow = new DialogWindow
        {
            Width = 360,
            SizeToContent = SizeToContent.Height,
            Title = Application.Current.TryFindResource("Snapshots")?.ToString()
        };
        var control = new EventsSettingsControl();

        var viewModel = new EventsSettingsViewModel(_channelId);

        control.DataContext = viewModel;
        dialogWindow.Content = control;
        dialogWindow.UpdateLayout();
        dialogWindow.InvalidateVisual();

        iPresenter.Show(dialogWindow, true, false);

        // The config manager is registered with the track, so its lifetime ends with the dialog's
        // result sequence.
        var channelStorageManager = track.AddNew(ChannelStorageConfigManager.Get(
            _channelId, serviceResources
        ));
        var sourceAccept = viewModel
            .Start(
                channelStorageManager.ObserveConfig
                    .Where(it => it.Current != it.Previous)
                    .Select(it => it.Current, e => e.Log())
                    .ObserveOnSafe(SynchronizationContext.Current),
                observePermissions.ObserveOnSafe(SynchronizationContext.Current),
                userChannelID.ObserveOnSafe(SynchronizationContext.Current)
            )
            .Select(res => res.Match(
                    m =>
                    {
                        var model = new ChannelStorageModel
                        {
                            EventsTypesToStore = m.EventsTypesToStore,
                            RemoveMediaOnDelete = m.RemoveMediaOnDelete,
                            SnapshotArchiveSize = m.SnapshotArchiveSize,
                            SnapshotsArchivePath = m.SnapshotsArchivePath,
                            VideoArchiveSize = m.VideoArchiveSize,
                            VideoArchivePath = m.VideoArchivePath
                        };
                        serviceHost.SendStorageModel(model);
                        return ReturnWithDone(Unit.Default);
                    },
                    _ => ReturnWithCancel(Unit.Default)
                ),
                e => e.Log()
            );

        return Merge(sourceAccept)
            .FinallySafe(
                () => { iPresenter.Close(dialogWindow, null); track.Dispose(); },
                e => e.Log()
            );
    }
}
