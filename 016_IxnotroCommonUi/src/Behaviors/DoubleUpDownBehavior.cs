/*
 * Forwards each non-null value change of an attached DoubleUpDown to the ICommand stored in that
 * control's ControlAttached.Command attached property, passing the new Value as the parameter.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using Ixnotro.Common.Ui.AttachedProperties;
using Loggers;
using Xceed.Wpf.Toolkit;

namespace Ixnotro.Common.Ui.Behaviors;

public class DoubleUpDownBehavior : UtilsWpf.ReloadBehavior<DoubleUpDown>{
    #region Overrided
    /// <summary>
    /// A cleared spinner reports a null Value, which is not forwarded. If the property is missing
    /// or is not an ICommand, the as-cast skips it. Errors are logged.
    /// </summary>
    protected override IDisposable RunAction()
        => Observable.FromEventPattern<RoutedPropertyChangedEventHandler<object>, RoutedPropertyChangedEventArgs<object>>(
                         h => AssociatedObject.ValueChanged += h,
                         h => AssociatedObject.ValueChanged -= h)
                     .Where(_ => AssociatedObject.Value != null)
                     .Subscribe(it => (AssociatedObject.GetValue(ControlAttached.CommandProperty) as ICommand)?.Execute(AssociatedObject.Value),
                                e => { LoggerEx.Log(e); });
    #endregion
}
