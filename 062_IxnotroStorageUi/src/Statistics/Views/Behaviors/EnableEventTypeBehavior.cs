/*
 * ToggleButton behavior that runs a bound command when the button is checked, unchecked or given a
 * new DataContext.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Loggers;
using UtilsWpf;

namespace Ixnotro.Storage.Ui.Statistics.Views.Behaviors;

/// <inheritdoc />
internal class EnableEventTypeBehavior :
    ReloadBehavior<ToggleButton>
{
    public static readonly DependencyProperty EnableEventTypeCommandProperty =
        PropDpEx.Register(nameof(EnableEventTypeCommand));

    public IObservableCommand<object>? EnableEventTypeCommand
    {
        get
            => (IObservableCommand<object>?)GetValue(EnableEventTypeCommandProperty);
        set
            => SetValue(EnableEventTypeCommandProperty, value);
    }

    /// <summary>
    /// Passes the command property to the ReloadBehavior base constructor.
    /// </summary>
    public EnableEventTypeBehavior() : 
        base(EnableEventTypeCommandProperty)
    {
    }

    protected override IDisposable RunAction()
    {
        // The three triggers are merged into one Unit stream. Each item runs the command with a
        // null parameter, and nothing happens while the command is null.
        return AssociatedObject.ObserveChecked()
            .Merge(AssociatedObject.ObserveUnchecked())
            .Select(_ => Unit.Default)
            .Merge(AssociatedObject
                .ObserveDataContextChanged()
                .Select(_ => Unit.Default))
            .Subscribe(_ =>
            {
                ((ICommand?)EnableEventTypeCommand)?.Execute(null);
            });
    }
}
