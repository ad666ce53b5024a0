/*
 * Four scroll commands for a VerticalItemsListControl that differ only in the amount passed to its
 * Scroll method: 40 for a line and 400 for a page, negative for up and positive for down. Each
 * derives from MarkupExtension and returns itself from ProvideValue, so XAML can create one
 * inline, with the list control passed as the command parameter. Any other parameter is ignored.
 */
using System;
using System.Windows.Input;
using System.Windows.Markup;
using Ixnotro.Common.Ui.Control.VerticalItemsList.Controls;

namespace Ixnotro.Resources.Theme.Controls.Commands
{
    public class VerticalItemLineUpCommand : MarkupExtension, ICommand
    {
        /// <summary>
        /// Declared for ICommand, but CanExecute always returns true and nothing here raises the
        /// event.
        /// </summary>
        public event EventHandler? CanExecuteChanged;

        public void Execute(object? parameter)
        {
            if (parameter is VerticalItemsListControl c)
            {
                // A negative amount moves up; a line step of 40 is a tenth of the 400 page step.
                c.Scroll(-40);
            }
        }

        public bool CanExecute(object? parameter)
        {
            return true;
        }

        /// <summary>
        /// Returning this makes the markup extension evaluate to the command object itself.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }

    public class VerticalItemLineDownCommand : MarkupExtension, ICommand
    {
        public event EventHandler? CanExecuteChanged;

        public void Execute(object? parameter)
        {
            if (parameter is VerticalItemsListControl c)
            {
                c.Scroll(40);
            }
        }

        public bool CanExecute(object? parameter)
        {
            return true;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }

    public class VerticalItemPageUpCommand : MarkupExtension, ICommand
    {
        public event EventHandler? CanExecuteChanged;

        public void Execute(object? parameter)
        {
            if (parameter is VerticalItemsListControl c)
            {
                c.Scroll(-400);
            }
        }

        public bool CanExecute(object? parameter)
        {
            return true;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
    
    public class VerticalItemPageDownCommand : MarkupExtension, ICommand
    {
        public event EventHandler? CanExecuteChanged;

        public void Execute(object? parameter)
        {
            if (parameter is VerticalItemsListControl c)
            {
                c.Scroll(400);
            }
        }

        public bool CanExecute(object? parameter)
        {
            return true;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
