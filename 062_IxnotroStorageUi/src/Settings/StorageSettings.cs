/*
 * Runs the storage settings page: it builds a view model and its control, shows the control
 * through the presenter and turns what the user does into settings results. Config changes and
 * folder-dialog choices both feed the view model's recording and snapshot path fields. A browse
 * request opens a folder dialog and yields a skip result. OK yields a set-paths result built from
 * the view model's current paths, and Cancel yields a cancel result.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Windows;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Ui.Control;
using Ixnotro.Common.Ui.Interfaces;
using Ixnotro.Common.Ui.Results;
using Ixnotro.Core.Interfaces.Permissions;
using Ixnotro.Storage.Configs;
using Ixnotro.Storage.Ui.Settings.ViewModels;
using Ixnotro.Storage.Ui.Settings.Views;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Storage.Ui.Settings
{
    public class StorageSettings : IGeneralSettings
    {
        private readonly IStorageConfigManager _confMngr;
        private readonly IObservable<LocationPermissionFlags[]> _obsPermissions;

        public StorageSettings(IStorageConfigManager conf, IObservable<LocationPermissionFlags[]> obsPermissions)
        {
            _confMngr = conf;
            _obsPermissions = obsPermissions;
        }
        public IObservable<SettingsResult.Result> Start(
            ICommonSettingsPresenter iPresenter)
        {
            var disp = new CompositeTrack();
            var viewModel = new StorageSettingsViewModel();
            var    view = new StorageSettingsControl {DataContext = viewModel};

            // Only config pairs whose Current differs from Previous pass. They are observed on the
            // synchronization context captured when Start runs, so the view model is updated on
            // that context.
            var obsConfig = _confMngr.ObserveConfig.Where(i => i.Current != i.Previous).ObserveOnSafe(SynchronizationContext.Current);
            var subjRecFolder = new Subject<string>();
            var subjSnapFolder = new Subject<string>();

            // The path field is fed both by config changes and by folders picked in the dialog, so
            // a picked folder shows in the field at once, before anything is saved.
            var obsUpdateControls = obsConfig.Select(i => i.Current.RecordingPath).Merge(subjRecFolder);
            var obsUpdateControlsSnap = obsConfig.Select(i => i.Current.SnapshotPath).Merge(subjSnapFolder);

            // The paths are read from the view model when OK arrives, so they include folders
            // picked but not yet saved. Null results are dropped before merging.
            var obsOkCancel = iPresenter.Show(view).Select(p => p.Match(
                _ => SettingsResult.Result.ReturnWithSetPathes(new StoragePathes(viewModel.SnapshotPath, viewModel.RecordingPath)),
                _ => SettingsResult.Result.ReturnWithCancel(Unit.Default)
            ), e => e.Log()).Where(i => (object)i != null);

            var obsResult = viewModel.Start(obsUpdateControls, obsUpdateControlsSnap,
                obsConfig.Select(i => i.Current.HeatMapPath),
                obsConfig.Select(i => i.Current.TrackMapPath),
                obsConfig.Select(i => i.Current.DataBasePath),
                _obsPermissions)
                .Select(r => r.Match(
                    p =>
                    {
                        // The chosen folder goes back through the subject into the recording path
                        // field; the skip result keeps the browse click from ending the page.
                        var folder = SelectFolderDialog.SelectFolder(p);
                        subjRecFolder.OnNext(folder);
                        return SettingsResult.Result.SkipReturn();
                    },
                    p =>
                    {
                        var folder = SelectFolderDialog.SelectFolder(p);
                        subjSnapFolder.OnNext(folder);
                        return SettingsResult.Result.SkipReturn();
                    }
                )).FinallySafe(() => disp.Dispose(e => e.Log()), e => e.Log());

            return SettingsResult.Result.Merge(obsResult, obsOkCancel);
        }
    }
}
