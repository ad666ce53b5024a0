/*
 * Tells single from double left clicks on the attached element by grouping mouse-up events into
 * windows that close after a quiet double-click interval. A window with two or more releases runs
 * OnDoubleClickCommand, and any other window runs OnClickCommand, each with CommandParameter.
 * Publish lets the buffer and its closing Throttle share one subscription to the releases.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using UtilsDisposables;
using UtilsWpf;
using Loggers;

namespace Ixnotro.Common.Ui.Behaviors;

public class OnClickedCommandBehavior : ReloadBehavior<FrameworkElement>{
    public static readonly DependencyProperty OnClickCommandProperty       = PropDpEx.Register<ICommand, OnClickedCommandBehavior>("OnClickCommand");
    public static readonly DependencyProperty OnDoubleClickCommandProperty = PropDpEx.Register<ICommand, OnClickedCommandBehavior>("OnDoubleClickCommand");
    public static readonly DependencyProperty CommandParameterProperty     = PropDpEx.Register<object, OnClickedCommandBehavior>("CommandParameter"       );

    public ICommand OnClickCommand {
        get => (ICommand)GetValue(OnClickCommandProperty);
        set => SetValue(OnClickCommandProperty, value);
    }

    public ICommand OnDoubleClickCommand {
        get => (ICommand)GetValue(OnDoubleClickCommandProperty);
        set => SetValue(OnDoubleClickCommandProperty, value);
    }

    public object CommandParameter {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    public OnClickedCommandBehavior() : base(){}

    protected override IDisposable RunAction() {
        var track = new CompositeTrack();
        track.AddNew<SerialTrack>(new SerialTrack());

        // Read once per RunAction, in milliseconds, from the Windows double-click setting.
        var doubleClickTime = System.Windows.Forms.SystemInformation.DoubleClickTime;

        // Each window stays open until no release has come for one double-click interval, so
        // two quick clicks always fall into the same window. Empty windows are dropped.
        AssociatedObject.ObserveMouseLeftButtonUp(true)
                        .Publish(ups => ups.Buffer(ups.Throttle(TimeSpan.FromMilliseconds(doubleClickTime))))
                        .Where(i => i.Count > 0)
                        .ObserveOn(SynchronizationContext.Current)
                        .Subscribe(i => {
                                            // With a 500 ms interval, releases at 0 and 300 ms
                                            // close one window at 800 ms holding two events, so
                                            // only the double-click command runs. Three quick
                                            // releases also count as a double click. Results
                                            // arrive on the SynchronizationContext captured when
                                            // the action ran, since Throttle fires from a timer.
                                            if(i.Count > 1) OnDoubleClickCommand?.Execute(CommandParameter);
                                            else            OnClickCommand?.Execute(CommandParameter);
                                         },
                                   e => { LoggerEx.Log(e); },
                                   track);
        return track;
    }
}
