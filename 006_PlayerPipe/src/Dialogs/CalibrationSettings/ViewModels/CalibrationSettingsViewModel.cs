/*
 * Holds the analytics module, a snapshot stream and three commands for a calibration settings
 * dialog. Start turns executions of those commands into a stream of results.
 */
using System;
using VAnalytics.CYVIVIA;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using UtilsWpf;
using Result = Player.Results.CalibrationSettingsViewModel.Result;

namespace Player.Pipe.Dialogs.CalibrationSettings.ViewModels;

internal class CalibrationSettingsViewModel : DependencyObject
{
    public static readonly DependencyProperty CYVIVIAProperty = PropDpEx.Register(nameof(CYVIVIA));

    public IVaModule CYVIVIA
    {
        get => (IVaModule)GetValue(CYVIVIAProperty);
        set => SetValue(CYVIVIAProperty, value);
    }

    public IObservableCommand<object> ApplyCommand { get; }
    public IObservableCommand<object> CancelCommand { get; }
    public IObservableCommand<object> RefreshSnapshotCommand { get; }
    public IObservable<byte[]> ObserveSnapshot { get; }

    public CalibrationSettingsViewModel(
        IVaModule cyvivia,
        IObservable<byte[]> observeSnapshot)
    {
        CYVIVIA = cyvivia;
        ObserveSnapshot = observeSnapshot;
        ApplyCommand = new SubjectCommand<object>();
        CancelCommand = new SubjectCommand<object>();
        RefreshSnapshotCommand = new SubjectCommand<object>(null);
    }

    /// <summary>
    /// Each command execution becomes one result: Apply gives done, Cancel gives cancel and
    /// RefreshSnapshot gives a snapshot request. All three are combined through Result.Merge, and
    /// nothing here limits how many results are emitted.
    /// </summary>
    public IObservable<Result> Start()
    {
        return Result.Merge(
            ApplyCommand.Select(_ => Result.ReturnWithDone(Unit.Default)),
            CancelCommand.Select(_ => Result.ReturnWithCancel(Unit.Default)),
            RefreshSnapshotCommand.Select(_ => Result.ReturnWithRequestSnapshot(Unit.Default)));
    }

    private void Match(Unit Cancel, Unit done, Unit requestSnapshot)
    {
    }
}
