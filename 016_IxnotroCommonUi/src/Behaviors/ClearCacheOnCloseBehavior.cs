/*
 * Runs ClearCacheCommand each time the attached Popup reports it has closed, with a null
 * parameter. The command is not checked with CanExecute first, and nothing runs while no command
 * is bound.
 */
using Ixnotro.Common.Ui.Control;
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using UtilsWpf;

namespace Ixnotro.Common.Ui.Behaviors
{
    public class ClearCacheOnCloseBehavior : ReloadBehavior<Popup>
    {
        public ICommand ClearCacheCommand
        {
            get => (ICommand)GetValue(ClearCacheCommandProperty);
            set => SetValue(ClearCacheCommandProperty, value);
        }

        public ClearCacheOnCloseBehavior() : base(ClearCacheCommandProperty)
        {
        }

        public static readonly DependencyProperty ClearCacheCommandProperty =
           PropDpEx.Register("ClearCacheCommand");

        protected override IDisposable RunAction()
        {
            return AssociatedObject.ObserveClosed().Subscribe(_ =>
            {
                ClearCacheCommand?.Execute(null);
            });
        }
    }
}
