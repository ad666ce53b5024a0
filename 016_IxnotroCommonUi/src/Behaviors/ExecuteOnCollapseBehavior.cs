/*
 * Runs the bound Command each time the attached element's Visibility becomes Collapsed, including
 * once at the start if it is already collapsed. Other visibility values never reach the command,
 * and pipeline errors are logged.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using UtilsWpf;
using Loggers;

namespace Ixnotro.Common.Ui.Behaviors;
public class ExecuteOnCollapseBehavior : ReloadBehavior<FrameworkElement>{
    public static readonly DependencyProperty CommandProperty = PropDpEx.Register<ICommand, ExecuteOnCollapseBehavior>("Command");
    public IObservableCommand<bool> Command {
        get => (IObservableCommand<bool>)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }
    public ExecuteOnCollapseBehavior() : base(CommandProperty){}
    /// <summary>
    /// StartWith emits the current Visibility before any change, so an element that is collapsed
    /// when the action runs fires the command at once.
    /// </summary>
    protected override IDisposable RunAction() => AssociatedObject.FromDependencyProperty<Visibility>(UIElement.VisibilityProperty)
                                                                 .StartWith(AssociatedObject.Visibility)
                                                                 .Where(it => it == Visibility.Collapsed)
                                                                 .Subscribe(it => {
                                                                                        // Because of the Where filter above, the argument
                                                                                        // passed here is always true.
                                                                                        Command?.Execute(it == Visibility.Collapsed);
                                                                                    },
                                                                            e => { LoggerEx.Log(e); });
}
