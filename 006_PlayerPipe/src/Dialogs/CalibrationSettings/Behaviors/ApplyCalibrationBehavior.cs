/*
 * Attached to a Button, this behavior saves the settings of the bound CalibrationView when the
 * button is clicked. The CalibrationView dependency property is handed to the ReloadBehavior base
 * class.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using UtilsWpf;
using VAnalytics.CYVIVIA.Calibration;
using LoggerEx = Loggers.LoggerEx;

namespace Player.Pipe.Dialogs.CalibrationSettings.Behaviors;

internal class ApplyCalibrationBehavior : ReloadBehavior<Button>
{
    public static readonly DependencyProperty CalibrationViewProperty = PropDpEx.Register(nameof(CalibrationView));

    public CalibrationView CalibrationView
    {
        get => (CalibrationView)GetValue(CalibrationViewProperty);
        set => SetValue(CalibrationViewProperty, value);
    }

    public ApplyCalibrationBehavior()
        : base(CalibrationViewProperty)
    {
    }

    protected override IDisposable RunAction()
    {
        // Take(1) lets only the first click call SaveSettings, and then the sequence completes, so
        // each returned subscription performs one save. Errors are sent to the logger.
        return AssociatedObject
               .ObserveClick()
               .Take(1)
               .Subscribe(_ => { CalibrationView.SaveSettings(); },
                   e => LoggerEx.Log(e));
    }
}
