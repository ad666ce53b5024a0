/*
 * Backs the storage settings screen. It holds five path values and a permission flag as WPF
 * dependency properties, exposes select and reset commands for the recording and snapshot paths,
 * and wires them to input streams in Start. Incoming path and permission values are written into
 * the properties, and reset commands write defaults directly. The two select commands are the only
 * sources that produce results for the caller; each result carries the path current at that
 * moment. Everything else becomes a skip value that Merge filters out.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using Ixnotro.Core.Interfaces.Permissions;
using Ixnotro.Storage.Configs;
using Loggers;
using UtilsDisposables;
using UtilsWpf;

namespace Ixnotro.Storage.Ui.Settings.ViewModels
{
    internal class StorageSettingsViewModel : DependencyObject
    {
        /// <summary>
        /// Each path is a dependency property, so bound views see changes. The registration name
        /// comes from nameof, so renaming a property keeps the registration in step.
        /// </summary>
        public static readonly DependencyProperty RecordingPathProperty = PropDpEx.Register(nameof(RecordingPath));
        public static readonly DependencyProperty SnapshotPathProperty = PropDpEx.Register(nameof(SnapshotPath));
        public static readonly DependencyProperty HeatmapPathProperty = PropDpEx.Register(nameof(HeatmapPath));
        public static readonly DependencyProperty TrackmapPathProperty = PropDpEx.Register(nameof(TrackmapPath));
        public static readonly DependencyProperty DataBasePathProperty = PropDpEx.Register(nameof(DataBasePath));

        public static readonly DependencyProperty PermittedProperty =
            PropDpEx.Register(nameof(Permitted), true);

        /// <summary>
        /// Select commands are subject-backed and are only observed inside Start. Executing one
        /// before Start's stream is subscribed produces nothing.
        /// </summary>
        public IObservableCommand<object> SelectRecordingPathCommand { get; }
        public ICommand                   ResetRecordingPathCommand { get; }

        public IObservableCommand<object> SelectSnapshotPathCommand { get; }
        public ICommand                   ResetSnapshotPathCommand { get; }

        /// <summary>
        /// Reset commands can always execute. They write the default path from
        /// StorageEnvironmentConfig straight into the property and emit no result, but a later
        /// select then reports that default.
        /// </summary>
        public StorageSettingsViewModel()
        {
            SelectRecordingPathCommand = new SubjectCommand<object>();
            SelectSnapshotPathCommand = new SubjectCommand<object>();

            ResetRecordingPathCommand = new SimpleCommand<object>(
                _ => { RecordingPath = StorageEnvironmentConfig.DefaultRecordingPath; }, _ => true);

            ResetSnapshotPathCommand = new SimpleCommand<object>(
                _ => { SnapshotPath = StorageEnvironmentConfig.DefaultSnapshotPath; }, _ => true);
        }

        public string RecordingPath
        {
            get => (string) GetValue(RecordingPathProperty);
            set => SetValue(RecordingPathProperty, value);
        }

        public string SnapshotPath
        {
            get => (string) GetValue(SnapshotPathProperty);
            set =>  SetValue(SnapshotPathProperty, value);
        }

        public string HeatmapPath
        {
            get => (string) GetValue(HeatmapPathProperty);
            set => SetValue(HeatmapPathProperty, value);
        }

        public string TrackmapPath
        {
            get => (string) GetValue(TrackmapPathProperty);
            set => SetValue(TrackmapPathProperty, value);
        }

        public string DataBasePath
        {
            get => (string) GetValue(DataBasePathProperty);
            set => SetValue(DataBasePathProperty, value);
        }

        public bool Permitted
        {
            get => (bool) GetValue(PermittedProperty);
            set =>  SetValue(PermittedProperty, value);
        }

        private void Match(string selectRecording, string selectSnapshot)
        {
        }

        /// <summary>
        /// Nothing happens until the returned stream is subscribed, and each subscription
        /// subscribes to every input again. Property writes go through DependencyObject.SetValue,
        /// which WPF permits only on the thread that created this object. The inputs must therefore
        /// deliver on that thread.
        /// </summary>
        internal IObservable<Results.StorageSettingsViewModel.Result> Start(IObservable<string> obsRecordingPath,
            IObservable<string> obsSnapshotPath,
            IObservable<string> obsHeatMapPath,
            IObservable<string> obsTrackMapPath,
            IObservable<string> obsDataBasePath,
            IObservable<LocationPermissionFlags[]> obsPermissions)
        {
            // Permitted becomes true only when the array contains StorageSettings; an empty array
            // gives false. The skip value keeps this stream in the merge, so the write happens,
            // without emitting downstream. The second lambda logs errors.
            var resultPermissions = obsPermissions.Select(
                p =>
                {
                    Permitted = p.Contains(LocationPermissionFlags.StorageSettings);
                    return Results.StorageSettingsViewModel.Result.SkipReturn();
                }, e => e.Log());

            // Each incoming path is written to its property as a side effect, with errors passed
            // to the logging handler. The heatmap, trackmap and database paths have no commands,
            // so they are display-only here.
            var obsRecordingPathSafe = obsRecordingPath.DoSafe(s => RecordingPath = s, e => e.Log());
            var obsSnapshotPathSafe = obsSnapshotPath.DoSafe(s => SnapshotPath = s, e => e.Log());
            var obsHeatMapPathSafe = obsHeatMapPath.DoSafe(s => HeatmapPath = s, e => e.Log());
            var obsTrackMapPathSafe = obsTrackMapPath.DoSafe(s => TrackmapPath = s, e => e.Log());
            var obsDataBasePathSafe = obsDataBasePath.DoSafe(s => DataBasePath = s, e => e.Log());

            // Only the two select commands yield visible results, and each reads its property when
            // the command fires. For example, after ResetRecordingPathCommand runs,
            // SelectRecordingPathCommand emits a recording result holding the default recording
            // path. The path streams are mapped to skips yet still merged so their property writes
            // take place.
            return Results.StorageSettingsViewModel.Result.Merge(
                resultPermissions,
                SelectRecordingPathCommand.Select(_ =>
                    Results.StorageSettingsViewModel.Result.ReturnWithSelectRecording(RecordingPath)),
                SelectSnapshotPathCommand.Select(_ =>
                    Results.StorageSettingsViewModel.Result.ReturnWithSelectSnapshot(SnapshotPath)),
                obsRecordingPathSafe.Select(_ => Results.StorageSettingsViewModel.Result.SkipReturn()),
                obsSnapshotPathSafe.Select(_ => Results.StorageSettingsViewModel.Result.SkipReturn()),
                obsHeatMapPathSafe.Select(_ => Results.StorageSettingsViewModel.Result.SkipReturn()),
                obsTrackMapPathSafe.Select(_ => Results.StorageSettingsViewModel.Result.SkipReturn()),
                obsDataBasePathSafe.Select(_ => Results.StorageSettingsViewModel.Result.SkipReturn())
            );
        }
    }
}
