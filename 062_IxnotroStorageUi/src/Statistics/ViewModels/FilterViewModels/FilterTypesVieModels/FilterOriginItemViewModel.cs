/*
 * A bindable filter entry for an origin, with an enabled flag, a name, an integer id and a command
 * whose parameter pairs an int with a bool. Every value, the command included, is a dependency
 * property, so it can be set or bound after construction.
 */
using System.Collections.Generic;
using System.Windows;
using UtilsWpf;

namespace Ixnotro.Storage.Ui.Statistics.ViewModels.FilterViewModels.FilterTypesVieModels
{
    internal class FilterOriginItemViewModel : DependencyObject
    {
        /// <summary>
        /// The registered names are string literals and must stay equal to the wrapper names. WPF's
        /// XAML and binding paths call GetValue and SetValue directly and skip these wrappers, so
        /// the wrappers must do nothing else.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = PropDpEx.Register("IsEnabled");

        public bool IsEnabled
        {
            get { return (bool) GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        public static readonly DependencyProperty NameProperty = PropDpEx.Register("Name");

        public string Name
        {
            get { return (string) GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public static readonly DependencyProperty IdProperty = PropDpEx.Register("Id");

        public int Id
        {
            get { return (int) GetValue(IdProperty); }
            set { SetValue(IdProperty, value); }
        }

        public static readonly DependencyProperty EnableItemCommandProperty =
            PropDpEx.Register<IObservableCommand<KeyValuePair<int, bool>>>("EnableItemCommand");

        public IObservableCommand<KeyValuePair<int, bool>> EnableItemCommand
        {
            get { return (IObservableCommand<KeyValuePair<int, bool>>) GetValue(EnableItemCommandProperty); }
            set { SetValue(EnableItemCommandProperty, value); }
        }
    }
}
