/*
 * A command that can be written inline in markup and removes the PointViewModel passed as its
 * parameter; any other parameter does nothing, and CanExecute is always true.
 */
using ShapesControl.ViewModels;
using System;
using System.Windows.Input;
using System.Windows.Markup;

namespace ShapesControl.Commands {
    internal class RemoveNodeCommand : MarkupExtension, ICommand {
        public event EventHandler? CanExecuteChanged;

        public void Execute(object? parameter) {
            if (parameter is PointViewModel node)
                node.Remove();
        }

        public bool CanExecute(object? parameter) => true;

        public override object ProvideValue(IServiceProvider serviceProvider) => this;
    }
}
