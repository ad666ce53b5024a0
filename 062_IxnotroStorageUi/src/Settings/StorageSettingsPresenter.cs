/*
 * Shows a storage-settings dialog through the given content presenter and returns a stream of the
 * user's results from it. Config changes feed the view model's five path streams. The recording
 * and snapshot streams also receive folders picked in a folder dialog. A confirm result saves
 * those two paths and emits Unit, folder-browse results emit nothing, and any other result emits
 * Unit. When the stream terminates, the dialog closes and the tracked disposables are disposed,
 * with errors logged.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Ui.Control;
using Ixnotro.Common.Ui.Interfaces;
using Ixnotro.Storage.Configs;
using Ixnotro.Storage.Ui.Settings.ViewModels;
using Ixnotro.Storage.Ui.Settings.Views;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Storage.Ui.Settings
{
    public class StorageSettingsPresenter : IGeneralSettingsPresenter
    {
        public StorageSettingsPresenter()
        {
        }

        /// <summary>
        /// Nothing is created until this call, and each call builds its own dialog, view model and
        /// config manager.
        /// </summary>
        public IObservable<Unit?> Start(IContentPresenter iPresenter)
        {
            var disp = new CompositeTrack();

            var dialogWindow = new DialogWindow();
            dialogWindow.SizeToContent = SizeToContent.Height;
            dialogWindow.Width = 500;
            dialogWindow.Title = Application.Current.TryFindResource("CommonSettings")
                ?.ToString();

            var vm = new StorageSettingsViewModel();
            var control = new StorageSettingsControl();

            control.DataContext = vm;
            dialogWindow.Content = control;

            iPresenter.Show(dialogWindow, true, false);

            // The manager is added to the composite, so it is disposed when the dialog closes.
            var storConfManager = disp.AddNew(new StorageConfigManager());
            // The filter drops updates where Current equals Previous.
            // SynchronizationContext.Current is captured at call time, so later config updates
            // arrive on the caller's context.
            var sourceConf = storConfManager.ObserveConfig
                .Where(i => i.Current != i.Previous)
                .ObserveOnSafe(SynchronizationContext.Current);

            var subjRecFolder = new Subject<string>();
            var subjSnapFolder = new Subject<string>();

            // This runs from FinallySafe when the result stream ends, so the dialog is closed on
            // completion, error or unsubscription.
            void closeDialog()
            {
                dialogWindow.Close();

                disp.Dispose(
                    e => e.Log()
                );
            }
            
            return vm.Start(
                    sourceConf.Select(i => i.Current.RecordingPath).Merge(subjRecFolder),
                    sourceConf.Select(i => i.Current.SnapshotPath).Merge(subjSnapFolder),
                    sourceConf.Select(i => i.Current.HeatMapPath),
                    sourceConf.Select(i => i.Current.TrackMapPath),
                    sourceConf.Select(i => i.Current.DataBasePath)
                )
                .Select(
                    r =>
                        r.Match<Unit?>(
                            m =>
                            {
                                // Only these two paths are written back; the heat map, track map
                                // and database paths are shown but never saved here.
                                storConfManager.SetRecordingPath(m.RecordingPath);
                                storConfManager.SetSnapshotPath(m.SnapshotPath);

                                return Unit.Default;
                            },
                            p =>
                            {
                                var folder = SelectFolderDialog.SelectFolder(p);
                                subjRecFolder.OnNext(folder);

                                // A null result is filtered out below, so browsing for a folder
                                // neither emits a value nor ends the stream.
                                return null;
                            },
                            p =>
                            {
                                var folder = SelectFolderDialog.SelectFolder(p);
                                subjSnapFolder.OnNext(folder);

                                return null;
                            },
                            _ => Unit.Default
                        )
                )
                .Where(i => i != null)
                .FinallySafe(
                    closeDialog,
                    e => e.Log()
                );
        }
    }
}
