/*
 * Represents a selectable event type row held in dependency properties, so bindings see changes.
 * It carries a command shared with its owner, so ticking it can be reported upward.
 */
using System.Windows;
using UtilsWpf;

namespace Ixnotro.Storage.Ui.Statistics.ViewModels.FilterViewModels.FilterTypesVieModels
{
    internal class FilterEventTypeItemViewModel :
        DependencyObject
    {
        public static readonly DependencyProperty IsSelectedProperty = PropDpEx.Register<bool>(nameof(IsSelected));
        public static readonly DependencyProperty NameProperty = PropDpEx.Register<string>(nameof(Name));
        public static readonly DependencyProperty IdProperty = PropDpEx.Register<int>(nameof(Id));

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public string Name
        {
            get => (string)GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        public int Id
        {
            get => (int)GetValue(IdProperty);
            set => SetValue(IdProperty, value);
        }

        public IObservableCommand<object> EnableEventTypeCommand { get; }

        public FilterEventTypeItemViewModel(IObservableCommand<object> enableEventTypeCommand)
        {
            EnableEventTypeCommand = enableEventTypeCommand;
        }

        /// <summary>
        /// Copies the id, name and flag into a new object but shares the same command instance, so
        /// a clone still reports to the same handler as the item it came from.
        /// </summary>
        internal FilterEventTypeItemViewModel Clone()
        {
            return new FilterEventTypeItemViewModel(this.EnableEventTypeCommand)
            {
                Id = this.Id,
                Name = this.Name,
                IsSelected = this.IsSelected
            };
        }
    }
}
