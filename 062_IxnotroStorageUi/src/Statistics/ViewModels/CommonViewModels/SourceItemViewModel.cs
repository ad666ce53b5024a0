/*
 * Models one rule source with its event types and tracks a three-state "all selected" flag over
 * them. The constructor builds the event type list from StorageMaps for the rule type and, by
 * default, selects every item. SelectAll, DeselectAll and SwitchSelection change every item and
 * set the flag directly. UpdateEventTypeSelection recomputes the flag; the flag is refreshed only
 * when one of these methods runs, not by item changes themselves. Clone rebuilds a fresh list and
 * copies the selection across by id.
 */
using System.Linq;
using System.Windows;
using Ixnotro.Common.Models;
using Ixnotro.Storage.Ui.Statistics.ViewModels.SourceUtils;
using UtilsCommon;
using UtilsWpf;
using Loggers;
using System;

namespace Ixnotro.Storage.Ui.Statistics.ViewModels.CommonViewModels
{
    internal class SourceItemViewModel : DependencyObject
    {
        public static readonly DependencyProperty IsSelectedProperty = PropDpEx.Register(nameof(IsSelected));

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public static readonly DependencyProperty AllEventsSelectedProperty = PropDpEx.Register(nameof(AllEventsSelected));

        public bool? AllEventsSelected
        {
            get => (bool?)GetValue(AllEventsSelectedProperty);
            set => SetValue(AllEventsSelectedProperty, value);
        }

        private readonly IObservableCommand<object> _enableEventTypeCommand;

        public IObservableCommand<SourceItemViewModel> SelectRuleCommand { get; }

        public IObservableCommand<bool?> EventTypesSelectionSwitchCommand { get; }

        public string Name { get; }

        public RuleTypesModels RuleType { get; }

        public Guid Id { get; }

        public ObservableRangeCollection<EventTypeItemViewModel> EventTypes { get; }

        public SourceItemViewModel(RuleTypesModels rtype, Guid id, string name,
            IObservableCommand<SourceItemViewModel> selectRuleCommand,
            IObservableCommand<bool?> eventTypesSelectionSwitchCommand,
            IObservableCommand<object> enableEventTypeCommand,
            bool initialSelected = true)
        {
            RuleType = rtype;
            Id = id;
            Name = name;
            SelectRuleCommand = selectRuleCommand;
            EventTypesSelectionSwitchCommand = eventTypesSelectionSwitchCommand;
            _enableEventTypeCommand = enableEventTypeCommand;

            // Each mapped value becomes an item whose Id is its integer value and whose Name is
            // its ToString text; every item shares the one enable command.
            var etypes = StorageMaps.GetEventTypesForSource(rtype);
            var evntTypes = etypes.Select(it =>
            new EventTypeItemViewModel(enableEventTypeCommand)
            {
                Id = (int) it,
                Name = it.ToString()
            }).ToArray();

            EventTypes = new ObservableRangeCollection<EventTypeItemViewModel>(evntTypes);

            if (initialSelected) SelectAll();
        }

        internal void SwitchSelection(bool? val)
        {
            // Any unselected item makes this select all, and only a fully selected list is
            // deselected. For example, 2 of 3 selected selects the third, while 3 of 3 clears all
            // three. An empty list counts as fully selected and ends with the flag false.
            var selectedEvents = EventTypes.Where(it => it.IsSelected).ToList();
            if (EventTypes.Count != selectedEvents.Count)
            {
                SelectAll();
                return;
            }
            DeselectAll();
        }

        public void DeselectAll()
        {
            EventTypes.ForEach(i => i.IsSelected = false, e => e.Log());
            AllEventsSelected = false;
        }

        public void SelectAll()
        {
            EventTypes.ForEach(i => i.IsSelected = true, e => e.Log());
            AllEventsSelected = true;
        }

        public void UpdateEventTypeSelection()
        {
            // The checks run in this order, so an empty list yields true. For example, 2 of 5
            // selected yields null, which marks a partial selection.
            var sel = EventTypes.Where(it => it.IsSelected).ToList();
            if (sel.Count == EventTypes.Count)
            {
                AllEventsSelected = true;
                return;
            }
            if (sel.Count == 0)
            {
                AllEventsSelected = false;
                return;
            }
            AllEventsSelected = null;

        }

        public SourceItemViewModel Clone()
        {
            // This constructor call leaves initialSelected true and so selects every item, which
            // is why the copy is cleared first. Items are then re-selected by matching Id, because
            // the clone's items are new objects rather than the source's.
            var ret = new SourceItemViewModel(RuleType, Id, Name, SelectRuleCommand, EventTypesSelectionSwitchCommand, _enableEventTypeCommand);

            ret.EventTypes.ForEach(it => it.IsSelected = false, e => e.Log());

            var selectedEventTypes = EventTypes.Where(it => it.IsSelected).ToList();
            ret.EventTypes
                .Join(selectedEventTypes, t => t.Id, t => t.Id, (c, o) => c)
                .ForEach(it => it.IsSelected = true, e => e.Log());

            // The flag is copied as it stands rather than recomputed from the copied selection.
            ret.AllEventsSelected = AllEventsSelected;

            return ret;
        }
    }
}
