/*
 * Represents one rule as a chart source, holding its id, display name, selection state and the
 * event types that can be charted for its rule type. The selector builds one per rule, shares its
 * SelectRuleCommand with it, and changes the selection and used flags through the members here.
 * Event types are looked up by their int value, and a missing one is ignored.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Ixnotro.Common.Models;
using Ixnotro.Storage.Ui.Statistics.ViewModels.SourceUtils;
using Loggers;
using UtilsCommon;
using UtilsWpf;

namespace Ixnotro.Storage.Ui.Statistics.ViewModels.ChartViewModels
{
    class ChartSourceViewModel: System.Windows.DependencyObject
    {
        public static readonly System.Windows.DependencyProperty SourceIdProperty = PropDpEx.Register("SourceId",
            typeof(System.Guid), typeof(ChartSourceViewModel), (o, e) => { });
        
        public System.Guid SourceId
        {
            get => (System.Guid) GetValue(SourceIdProperty);
            set => SetValue(SourceIdProperty, value);
        }
        
        public static readonly System.Windows.DependencyProperty SourceNameProperty = PropDpEx.Register("SourceName",
            typeof(string), typeof(ChartSourceViewModel), (o, e) => { });
        
        public string SourceName
        {
            get => (string) GetValue(SourceNameProperty);
            set => SetValue(SourceNameProperty, value);
        }
        
        /// <summary>
        /// Set and cleared by the selector so that one source at a time shows as picked.
        /// </summary>
        public static readonly System.Windows.DependencyProperty SelectedProperty = PropDpEx.Register("Selected", typeof(bool),
            typeof(ChartSourceViewModel), (o, e) => { });
        
        public bool Selected
        {
            get => (bool) GetValue(SelectedProperty);
            set => SetValue(SelectedProperty, value);
        }

        public ObservableCollection<ChartSourceEventViewModel> EventTypes { get; }
        /// <summary>
        /// The selector's own command instance, exposed so each item in the list can send itself as
        /// the chosen source.
        /// </summary>
        public IObservableCommand<ChartSourceViewModel> SelectRuleCommand { get; }

        public ChartSourceViewModel(RuleTypesModels rtype, System.Guid sourceId, string sourceName, IObservableCommand<ChartSourceViewModel> selectRuleCommand)
        {        
            SelectRuleCommand = selectRuleCommand;
            SourceId = sourceId;
            SourceName = sourceName;
            
            // The lazy Select is enumerated once by the collection constructor, so each event type
            // gets a single view model for the life of this source.
            var models = StorageMaps.GetEventTypesForSource(rtype).Select(it => new ChartSourceEventViewModel(it));
            EventTypes = new ObservableCollection<ChartSourceEventViewModel>(models);
        }

        /// <summary>
        /// Clears Selected on every event type but keeps EventTypeUsed, so charted types stay
        /// marked.
        /// </summary>
        internal void DeselectAll()
        {
            EventTypes.ForEach(it => { it.Selected = false; }, e => { LoggerEx.Log(e); });
        }

        /// <summary>
        /// Marks the first event type with this value as used; a value not offered for this rule
        /// type is ignored.
        /// </summary>
        internal void EnableEvennt(int eventType)
        {
            var evv = EventTypes.FirstOrDefault(it => it.EventType == eventType);
            if (evv == null) return;
            evv.EventTypeUsed = true;
        }
        
        /// <summary>
        /// The reverse of EnableEvennt, with the same lookup and the same silent skip for an
        /// unknown value.
        /// </summary>
        internal void DisableEvennt(int eventType)
        {
            var evv = EventTypes.FirstOrDefault(it => it.EventType == eventType);
            if (evv == null) return;
            evv.EventTypeUsed = false;
        }
    }
}
