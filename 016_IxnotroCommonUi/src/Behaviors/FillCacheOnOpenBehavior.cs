/*
 * Executes FillCacheCommand with a null parameter every time the attached Popup reports opening
 * through ObserveOpened.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using UtilsWpf;

namespace Ixnotro.Common.Ui.Behaviors;

public class FillCacheOnOpenBehavior : ReloadBehavior<Popup>{
    public static readonly DependencyProperty FillCacheCommandProperty = PropDpEx.Register<ICommand, FillCacheOnOpenBehavior>("FillCacheCommand");

    public System.Windows.Input.ICommand FillCacheCommand {
        get => (System.Windows.Input.ICommand)GetValue(FillCacheCommandProperty);
        set => SetValue(FillCacheCommandProperty, value);
    }

    public FillCacheOnOpenBehavior() : base(FillCacheCommandProperty){}

    /// <summary>
    /// The subscription is the returned disposable, so disposing it stops the command from running
    /// on later openings. FillCacheCommand is read at each opening, not captured here.
    /// </summary>
    protected override IDisposable RunAction()
        => AssociatedObject.ObserveOpened()
                           .Subscribe(_ => { FillCacheCommand.Execute(null); });

}
