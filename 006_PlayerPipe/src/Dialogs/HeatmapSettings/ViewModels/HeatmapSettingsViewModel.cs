/*
 * View model for the heatmap settings dialog: it loads the reset interval and cell counts from an
 * incoming heatmap config and turns Apply or Cancel into a result. Start merges the config stream,
 * which only updates the bound properties, with the two commands. Apply sends the values currently
 * in the properties, so edits made through bindings are included.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using Loggers;
using Player.Pipe.Dialogs.HeatmapSettings.Models;
using Player.Results;
using UtilsDisposables;
using UtilsWpf;
using static Player.Results.HeatmapSettingsViewModel;
using static Player.Results.HeatmapSettingsViewModel.Result;
using Unit = System.Reactive.Unit;

namespace Player.Pipe.Dialogs.HeatmapSettings.ViewModels;

internal class HeatmapSettingsViewModel : DependencyObject
{
    public static readonly DependencyProperty ResetIntervalProperty = PropDpEx.Register("ResetInterval");
    public static readonly DependencyProperty XCellsProperty = PropDpEx.Register("XCells");
    public static readonly DependencyProperty YCellsProperty = PropDpEx.Register("YCells");

    public int ResetInterval
    {
        get => (int)GetValue(ResetIntervalProperty);
        set => SetValue(ResetIntervalProperty, value);
    }

    public int XCells
    {
        get => (int)GetValue(XCellsProperty);
        set => SetValue(XCellsProperty, value);
    }

    public int YCells
    {
        get => (int)GetValue(YCellsProperty);
        set => SetValue(YCellsProperty, value);
    }

    public IObservableCommand<object> ApplyCommand { get; }
    public IObservableCommand<object> CancelCommand { get; }

    public HeatmapSettingsViewModel()
    {
        ApplyCommand = new SubjectCommand<object>();
        CancelCommand = new SubjectCommand<object>();
    }

    private void Match(HeatmapResultSettingsModel done, Unit cancel)
    {
    }

    public IObservable<Result> Start(
        IObservable<Ixnotro.Storage.Configs.HeatmapConfigModel> observeHeatmap
    )
    {
        // ObserveOn uses the context that is current when Start runs. Rx rejects a null context,
        // so Start must run on a thread that has one, such as the UI thread.
        var obsHeatmap = observeHeatmap
            .ObserveOn(SynchronizationContext.Current)
            .DoSafe(it =>
            {
                ResetInterval = it.ResetInterval;
                XCells = it.XCells;
                YCells = it.YCells;
            }, e => e.Log());

        // With ResetInterval 30, XCells 8 and YCells 6, Apply yields Done carrying interval 30 and
        // cells 8 by 6.
        var sourceAccept = ApplyCommand
            .Select(
                it => ReturnWithDone(
                    new HeatmapResultSettingsModel(ResetInterval, XCells, YCells)
                ),
                e => e.Log()
            );

        // Each later config overwrites the properties, including values the user has edited but
        // not yet applied.
        return Merge(
            sourceAccept,
            CancelCommand.Select(_ => ReturnWithCancel(Unit.Default)),

            // do nothing
            obsHeatmap.Select(_ => SkipReturn())
        );
    }
}
