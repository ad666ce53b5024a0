/*
 * Shows the attached element only while CommandParameter has non-blank text. On a left-button
 * press it runs UpdateValue and then OnClickCommand with CommandParameter. The element starts
 * collapsed. A visibility subscription and a click subscription are both collected into one
 * CompositeTrack, which is returned so disposing it ends both.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using UtilsWpf;
using UtilsDisposables;
using Loggers;

namespace Ixnotro.Common.Ui.Behaviors;

public class OnClickCommandIfExistBehavior : ReloadBehavior<FrameworkElement>{
    public static readonly DependencyProperty HandleClickProperty     = PropDpEx.Register<bool, OnClickCommandIfExistBehavior>("HandleClick");
    /// <summary>
    /// ForceSubscribe is read once, when RunAction passes it to ObserveMouseLeftButtonDown. Later
    /// changes do not affect the running subscription.
    /// </summary>
    public static readonly DependencyProperty ForceSubscribeProperty  = PropDpEx.Register<bool, OnClickCommandIfExistBehavior>("ForceSubscribe");
    public static readonly DependencyProperty UpdateValueProperty     = PropDpEx.Register<ICommand, OnClickCommandIfExistBehavior>("UpdateValue");
    public static readonly DependencyProperty OnClickCommandProperty  = PropDpEx.Register<ICommand, OnClickCommandIfExistBehavior>("OnClickCommand");
    public static readonly DependencyProperty CommandParameterProperty = PropDpEx.Register<object, OnClickCommandIfExistBehavior>("CommandParameter");

    public bool HandleClick {
        get => (bool)GetValue(HandleClickProperty);
        set => SetValue(HandleClickProperty, value);
    }

    public bool ForceSubscribe {
        get => (bool)GetValue(ForceSubscribeProperty);
        set => SetValue(ForceSubscribeProperty, value);
    }

    public ICommand UpdateValue {
        get => (ICommand)GetValue(UpdateValueProperty);
        set => SetValue(UpdateValueProperty, value);
    }

    public ICommand OnClickCommand {
        get => (ICommand)GetValue(OnClickCommandProperty);
        set => SetValue(OnClickCommandProperty, value);
    }

    public object CommandParameter {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    public OnClickCommandIfExistBehavior() : base() {}

    protected override IDisposable RunAction() {
        // The element is hidden first so it is not shown before the parameter check below has run.
        AssociatedObject.Visibility = Visibility.Collapsed;
        var disp = new CompositeTrack();

        // StartWith applies the current parameter at once. A parameter whose ToString is null,
        // empty or whitespace, such as "  ", hides the element, while the number 0 becomes "0" and
        // shows it.
        this.FromDependencyProperty<object>(CommandParameterProperty)
            .StartWith(CommandParameter)
            .Subscribe(param => { AssociatedObject.Visibility = string.IsNullOrWhiteSpace(param?.ToString()) ? Visibility.Collapsed : Visibility.Visible; },
                     e => { LoggerEx.Log(e); },
                     disp);

        AssociatedObject.ObserveMouseLeftButtonDown(ForceSubscribe)
                        .Subscribe(it => {
                                               // HandleClick is read at each press, so it can
                                               // change while subscribed.
                                               it.Handled = HandleClick;
                                               UpdateValue?.Execute(null);
                                               // CommandParameter is read after UpdateValue has
                                               // run, so any change UpdateValue makes to the bound
                                               // parameter reaches OnClickCommand.
                                               OnClickCommand?.Execute(CommandParameter);
                                           },
                                   e => { LoggerEx.Log(e); },
                                   disp);
        return disp;
    }
}
