/*
 * Represents one selectable event type in a list, with its enabled flag, selected flag, name and
 * id held as dependency properties for binding. The enable command is supplied by the owner and
 * kept unchanged.
 */
using Ixnotro.Common.Models;
using System.Windows;
using UtilsWpf;

namespace Ixnotro.Storage.Ui.Statistics.ViewModels.CommonViewModels
{
    internal class EventTypeItemViewModel : DependencyObject
    {
        public static readonly DependencyProperty IsEnabledProperty = PropDpEx.Register(nameof(IsEnabled), true);

        public bool IsEnabled
        {
            get => (bool) GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }

        public static readonly DependencyProperty IsSelectedProperty = PropDpEx.Register(nameof(IsSelected));

        public bool IsSelected
        {
            get => (bool) GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public static readonly DependencyProperty NameProperty = PropDpEx.Register(nameof(Name));

        public string Name
        {
            get => (string) GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        public static readonly DependencyProperty IdProperty = PropDpEx.Register(nameof(Id));

        public int Id
        {
            get => (int) GetValue(IdProperty);
            set => SetValue(IdProperty, value);
        }

        public IObservableCommand<object> EnableEventTypeCommand { get; }

        public EventTypeItemViewModel(IObservableCommand<object> enableEventTypeCommand)
        {
            EnableEventTypeCommand = enableEventTypeCommand;
        }

        /// <summary>
        /// The copy shares the same command object and takes Id, Name and IsSelected. IsEnabled is
        /// not copied, so the clone reads the property's registered default instead of the source's
        /// current value.
        /// </summary>
        internal EventTypeItemViewModel Clone() =>
            new EventTypeItemViewModel(EnableEventTypeCommand)
            {
                Id = Id,
                Name = Name,
                IsSelected = IsSelected,
            };
    }
}
