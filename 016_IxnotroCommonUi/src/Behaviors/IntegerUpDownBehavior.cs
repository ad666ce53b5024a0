/*
 * Passes each non-null new value of an attached IntegerUpDown to the ICommand held in the
 * control's ControlAttached.Command attached property. Disposing the returned subscription unhooks
 * ValueChanged.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using Ixnotro.Common.Ui.AttachedProperties;
using Xceed.Wpf.Toolkit;

namespace Ixnotro.Common.Ui.Behaviors;

public class IntegerUpDownBehavior : UtilsWpf.ReloadBehavior<IntegerUpDown>{
    #region Overrided
    /// <summary>
    /// Clearing the spinner yields a null Value, which is not forwarded.
    /// </summary>
    protected override IDisposable RunAction()
        => Observable.FromEventPattern<RoutedPropertyChangedEventHandler<object>, RoutedPropertyChangedEventArgs<object>>(
                         h => AssociatedObject.ValueChanged += h,
                         h => AssociatedObject.ValueChanged -= h)
                     .Where(_ => AssociatedObject.Value != null)
                     .Subscribe(it => (AssociatedObject.GetValue(ControlAttached.CommandProperty) as ICommand)?.Execute(AssociatedObject.Value));
    #endregion
}
