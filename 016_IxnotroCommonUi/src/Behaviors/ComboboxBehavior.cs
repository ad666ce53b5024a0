/*
 * Forwards every selection change of the attached ComboBox to SelectionCommand. The currently
 * selected item is the parameter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UtilsWpf;

namespace Ixnotro.Common.Ui.Behaviors
{
    public class ComboboxBehavior : ReloadBehavior<ComboBox>
    {
        public ComboboxBehavior() : base(SelectionCommandProperty)
        {
        }

        public static readonly DependencyProperty SelectionCommandProperty =
           PropDpEx.Register("SelectionCommand");
        public ICommand SelectionCommand
        {
            get => (ICommand)GetValue(SelectionCommandProperty);
            set => SetValue(SelectionCommandProperty, value);
        }


        protected override IDisposable RunAction()
        {
            return AssociatedObject.ObserveSelectionChanged().Subscribe(it =>
            {
                // SelectedItem can be null when the selection is cleared. CanExecute is not
                // consulted before Execute.
                SelectionCommand?.Execute(AssociatedObject.SelectedItem);
            });
        }
    }
}
