/*
 * Binds OnClickCommand to left double-clicks on the attached element through a MouseBinding in its
 * InputBindings.
 */
using System;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Input;
using UtilsWpf;

namespace Ixnotro.Common.Ui.Behaviors;

public class OnDoubleClickCommandBehavior : ReloadBehavior<FrameworkElement>{
    public static readonly DependencyProperty OnClickCommandProperty   = PropDpEx.Register<ICommand, OnDoubleClickCommandBehavior>("OnClickCommand");
    public static readonly DependencyProperty CommandParameterProperty = PropDpEx.Register<object, OnDoubleClickCommandBehavior>("CommandParameter");

    public ICommand OnClickCommand {
        get => (ICommand)GetValue(OnClickCommandProperty);
        set => SetValue(OnClickCommandProperty, value);
    }

    public object CommandParameter {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    public OnDoubleClickCommandBehavior() : base(){}

    protected override IDisposable RunAction() {
        // The command is read once here. If it is null, nothing is bound and an empty disposable
        // is returned.
        if(OnClickCommand == null) return Disposable.Empty;
        var doubleBind = new MouseBinding(OnClickCommand, new MouseGesture(MouseAction.LeftDoubleClick));
        AssociatedObject.InputBindings.Add(doubleBind);
        // Disposing removes this exact binding instance, so input bindings added elsewhere stay in
        // place.
        return Disposable.Create(() => AssociatedObject.InputBindings.Remove(doubleBind));
    }
}
