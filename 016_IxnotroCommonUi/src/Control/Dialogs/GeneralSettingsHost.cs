/*
 * A host control for a settings page. It owns Apply and Cancel commands and an observable list of
 * child elements that its template can display.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using UtilsWpf;

namespace Ixnotro.Common.Ui.Control.Dialogs
{
    public class GeneralSettingsHost : System.Windows.Controls.Control
    {
        public IObservableCommand<object> ApplyCommand { get; }
        public IObservableCommand<object> CancelCommand { get; }

        public GeneralSettingsHost()
        {
            ApplyCommand = new SubjectCommand<object>();
            CancelCommand = new SubjectCommand<object>();
        }

        /// <summary>
        /// ObservableCollection raises change notices, so children added or removed later update
        /// any bound view.
        /// </summary>
        public ObservableCollection<UIElement> Children { get; } = new ObservableCollection<UIElement>();

        public void Add(UIElement obj)
        {
            Children.Add(obj);
        }

        public void Remove(UIElement obj)
        {
            // Removing an element that is not in the list does nothing.
            Children.Remove(obj);
        }
    }
}
