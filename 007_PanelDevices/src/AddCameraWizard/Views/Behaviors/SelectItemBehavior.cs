/*
 * Forwards the selected item of a ListBox to a bound command on each selection change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using UtilsWpf;

using Loggers;

namespace PanelDevices.AddCameraWizard.Views.Behaviors
{
    internal class SelectItemBehavior : ReloadBehavior<ListBox>
    {
        /// <summary>
        /// Registered here and handed to the base in the constructor.
        /// </summary>
        public static readonly DependencyProperty SelectItemCommandProperty = PropDpEx.Register("SelectItemCommand");

        public IObservableCommand<object> SelectItemCommand
        {
            get => (IObservableCommand<object>)GetValue(SelectItemCommandProperty);
            set => SetValue(SelectItemCommandProperty, value);
        }

        public SelectItemBehavior()
            : base(SelectItemCommandProperty)
        {
        }

        protected override IDisposable RunAction()
        {
            return AssociatedObject.ObserveSelectionChanged().Subscribe(
                _ =>
                {
                    // Clearing the selection also raises SelectionChanged with a null
                    // SelectedItem; that case is not forwarded, so the command only ever receives
                    // an item.
                    if (AssociatedObject.SelectedItem != null)
                        SelectItemCommand.Execute(AssociatedObject.SelectedItem);
                },
                e => LoggerEx.Log(e));
        }
    }
}
