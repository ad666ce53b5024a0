/*
 * Holds one event type of a chart source as bindable state: its numeric value and display name,
 * whether the user has picked it, and whether it is already on a chart. Other view models read and
 * change Selected and EventTypeUsed; this class only stores them.
 */
using Ixnotro.Common.Models;
using UtilsWpf;

namespace Ixnotro.Storage.Ui.Statistics.ViewModels.ChartViewModels
{

    internal class ChartSourceEventViewModel: System.Windows.DependencyObject
    {
        public static readonly System.Windows.DependencyProperty EventTypeProperty = PropDpEx.Register("EventType",
            typeof(int), typeof(ChartSourceEventViewModel), (o, e) => { });
        
        public int EventType
        {
            get => (int) GetValue(EventTypeProperty);
            set => SetValue(EventTypeProperty, value);
        }
        
        public static readonly System.Windows.DependencyProperty EventNameProperty = PropDpEx.Register("EventName",
            typeof(string), typeof(ChartSourceEventViewModel), (o, e) => { });
        
        public string EventName
        {
            get => (string) GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }
        
        public static readonly System.Windows.DependencyProperty SelectedProperty = PropDpEx.Register("Selected", typeof(bool),
            typeof(ChartSourceEventViewModel), (o, e) => { });
        
        public bool Selected
        {
            get => (bool) GetValue(SelectedProperty);
            set => SetValue(SelectedProperty, value);
        }
        
        /// <summary>
        /// Set when a legend for this event type exists or has just been applied, and cleared by
        /// the source's DisableEvennt.
        /// </summary>
        public static readonly System.Windows.DependencyProperty EventTypeUsedProperty = PropDpEx.Register("EventTypeUsed", typeof(bool),
            typeof(ChartSourceEventViewModel), (o, e) => { });
        
        public bool EventTypeUsed
        {
            get => (bool) GetValue(EventTypeUsedProperty);
            set => SetValue(EventTypeUsedProperty, value);
        }
        
        public ChartSourceEventViewModel(EventTypeModels eventType)
        {
            // Stored as an int, the form in which EnableEvennt and DisableEvennt look it up. For
            // an enum, ToString gives the member name, or the number for an undefined value.
            EventType = (int) eventType;
            EventName = eventType.ToString();
        }
    }
}
