/*
 * Shows a resizable calibration window and drives a CalibrationViewModel inside it, returning an
 * observable that yields one result for the caller. Start builds the window, control and view
 * model, then shows the window. The first snapshot adjusts the window width to the image's aspect
 * ratio, and snapshots reach the view model only while _clutch is armed. View model results are
 * translated by the local Match, merged with a cancel raised when the window closes, and cut to
 * the first one. After that the snapshot subscription is disposed and the window is closed.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui.Control;
using Ixnotro.Common.Ui.Converters;
using Ixnotro.Common.Ui.Interfaces;
using Garlebex.Calibration.ViewModels;
using Garlebex.Calibration.Views.Controls;
using Player.Pipe.Dialogs.CalibrationSettings.Controls;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using VAnalytics.CYVIVIA;
using CalibrationResult = Garlebex.Calibration.Results.CalibrationViewModel.Result;
using LoggerEx = Loggers.LoggerEx;
using Result = Player.Results.CalibrationSettingsPresenter.Result;

namespace Player.Pipe.Dialogs.CalibrationSettings;

internal class CalibrationSettingsPresenter(Action requestSnapshotCallBack)
{
    private readonly Action _requestSnapshotCallBack = requestSnapshotCallBack;

    public IObservable<Result> Start(
        ECalibrationPage page,
        IContentPresenter iPresenter,
        IVaModule cyvivia,
        IObservable<byte[]> observeSnapshot,
        IObservable<bool> obsUseMetric)
    {
        var dialogWindow = new CalibrationWindow
        {
            Title = Application.Current.TryFindResource("CalibrationSettings")?.ToString(),
            ResizeMode = ResizeMode.CanResize,
            Width = 1200,
            Height = 700
        };

        var control = new CalibrationControl();
        dialogWindow.Content = control;
        var viewModel = new CalibrationViewModel();
        control.DataContext = viewModel;

        iPresenter.Show(dialogWindow, true);

        var analyticsModel = cyvivia.GetAnalyticsModel();
        // Without an analytics model the call returns a single cancel result at once, and none of
        // the snapshot or close handling below is set up.
        if (analyticsModel == null)
        {
            return Observable.Return(Result.ReturnWithCancel(Unit.Default));
        }

        var snapDisp = observeSnapshot.Take(1).Subscribe(b =>
        {
            var size = BytesToImageConverter.GetSize(b);
            if (size.Height != 0 && size.Width != 0)
            {
                // Height stays fixed and width follows the image: a 1600 by 800 snapshot gives
                // aspect 2, so a 700-high window becomes 1400 wide. A zero dimension leaves the
                // size unchanged.
                var aspect = size.Width / size.Height;
                dialogWindow.Width = dialogWindow.Height * aspect;
            }
        }, e => LoggerEx.Log(e));

        var resultObsMain = viewModel
                            .Start(
                                page,
                                observeSnapshot
                                    .Where(_ => _clutch.Armed, e => LoggerEx.Log(e)),
                                analyticsModel,
                                obsUseMetric)
                            .Select(it => Match(it), e => LoggerEx.Log(e));

        return Result.Merge(resultObsMain)
                  .Merge(dialogWindow
                       .ObserveClosed()
                       .Select(_ => Result.ReturnWithCancel(Unit.Default), e => LoggerEx.Log(e)))
                  .Take(1)
                  .FinallySafe(() =>
                  {
                      snapDisp.Dispose();
                      iPresenter.Close(dialogWindow);
                  }, e => LoggerEx.Log(e));

        Result Match(CalibrationResult it)
        {
            // The three cases map to a cancel carrying the received value, a done result after
            // storing the new analytics model on the module, and a snapshot request run through
            // _clutch.Do that returns SkipReturn.
            return it.Match<Result>(
                u => Result.ReturnWithCancel(u),
                u =>
                {
                    cyvivia.SetAnalyticsModel(u);
                    return Result.ReturnWithDone(Unit.Default);
                },
                _ => _clutch.Do(() =>
                {
                    _requestSnapshotCallBack.Invoke();
                    return Result.SkipReturn();
                }));
        }
    }

    private void Match(Unit done, Unit cancel)
    {
    }

    /// <summary>
    /// Shared by the snapshot filter in Start and the snapshot-request case in Match.
    /// </summary>
    private readonly Clutch _clutch = new();
}
