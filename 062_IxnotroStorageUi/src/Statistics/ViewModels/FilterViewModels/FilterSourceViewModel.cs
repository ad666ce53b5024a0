/*
 * Drives the rule-source part of a statistics filter: a list of rule items, each with event types
 * that can be ticked, fed by an observable of rule models. Start wires seven command and data
 * streams into one result stream. The rule feed rebuilds the list, and its first emission also
 * yields a defaults result. The apply command yields the chosen event type ids per rule. A cache
 * of cloned items, refreshed on load and on each apply, lets the clear command roll the list back
 * to the last applied state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using Ixnotro.Common.Models;
using Ixnotro.Storage.Ui.Results;
using Ixnotro.Storage.Ui.Statistics.ViewModels.CommonViewModels;
using Ixnotro.Storage.Ui.Statistics.ViewModels.Models;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using Result = Ixnotro.Storage.Ui.Results.FilterSourceViewModel.Result;

namespace Ixnotro.Storage.Ui.Statistics.ViewModels.FilterViewModels
{
    internal class FilterSourceViewModel :
        DependencyObject
    {
        public static readonly DependencyProperty SelectedRuleProperty = PropDpEx.Register<SourceItemViewModel>(nameof(SelectedRule));

        /// <summary>
        /// Holds clones taken at load and at each apply; the clear command rebuilds the visible
        /// list from here, so edits made after the last apply are dropped.
        /// </summary>
        private readonly List<SourceItemViewModel> _rulesCache;
        private readonly IObservable<RuleModel[]> _observeRules;

        #region helper

        private void Match(FilterSourceResultData defaults, FilterSourceResultData applySource)
        {
        }

        #endregion helper

        #region public

        public SourceItemViewModel SelectedRule
        {
            get => (SourceItemViewModel)GetValue(SelectedRuleProperty);
            set => SetValue(SelectedRuleProperty, value);
        }

        public ObservableRangeCollection<SourceItemViewModel> ObserveRules { get; }

        public IObservableCommand<object> ApplySourceCommand { get; }
        public IObservableCommand<object> ClearCacheCommand { get; }
        public IObservableCommand<SourceItemViewModel> SelectRuleCommand { get; }
        public IObservableCommand<bool?> EventTypesSelectionSwitchCommand { get; }
        public IObservableCommand<object> EnableEventTypeCommand { get; }

        /// <summary>
        /// The commands are created once here and handed to every item built from the rule feed, so
        /// clicks inside any item arrive at the handlers set up in Start.
        /// </summary>
        public FilterSourceViewModel(IObservable<RuleModel[]> observeRules)
        {
            _observeRules = observeRules;
            ClearCacheCommand = new SubjectCommand<object>();
            ApplySourceCommand = new SubjectCommand<object>();
            SelectRuleCommand = new SubjectCommand<SourceItemViewModel>();
            EventTypesSelectionSwitchCommand = new SubjectCommand<bool?>();
            EnableEventTypeCommand = new SubjectCommand<object>();

            ObserveRules = new ObservableRangeCollection<SourceItemViewModel>();
            _rulesCache = new List<SourceItemViewModel>();
        }

        public IObservable<Result> Start()
        {
            var observeApplySource = ApplySourceCommand
                .Select(_ =>
                {
                    // The snapshot is taken before the result is read, so a later clear returns to
                    // exactly this state.
                    _rulesCache.Clear();
                    _rulesCache.AddRange(ObserveRules.Select(i => i.Clone()));

                    // Each rule Id maps to the ids of its ticked event types; for a rule with
                    // event type 1 ticked and 2 unticked the entry is Id -> [1]. A repeated rule
                    // Id makes ToDictionary throw.
                    var data = ObserveRules.ToDictionary(k => k.Id, v => v.EventTypes.Where(it => it.IsSelected).Select(et => et.Id).ToArray());

                    return data;
                }, e => e.Log());

            var observeClearCache = ClearCacheCommand.DoSafe(_ =>
            {
                ObserveRules.Clear();
                ObserveRules.AddRange(_rulesCache.Select(i =>
                {
                    // Restored items start unselected; the selection flag is set again below, on
                    // one item only.
                    var result = i.Clone();
                    result.IsSelected = false;
                    return result;
                }));

                // Keeps the highlight on the rule that had it, matched by Id, and falls back to
                // the first rule when that Id is gone.
                SelectedRule = ObserveRules.FirstOrDefault(it => it.Id == SelectedRule.Id) ?? ObserveRules.FirstOrDefault();
                if (null != SelectedRule)
                    SelectedRule.IsSelected = true;
            }, e => e.Log());

            var observeInitSources = _observeRules.DoSafe(it =>
            {
                // Every emission of the rule feed replaces both the visible list and the cache,
                // and selects the first rule.
                ObserveRules.Clear();
                _rulesCache.Clear();

                // A blank or whitespace rule name is shown as "Scene".
                var result = it.Select(kv => new SourceItemViewModel(kv.RuleType,
                    kv.Id,
                    string.IsNullOrWhiteSpace(kv.Name) ? "Scene" : kv.Name,
                    SelectRuleCommand,
                    EventTypesSelectionSwitchCommand,
                    EnableEventTypeCommand),
                    e => e.Log());

                ObserveRules.AddCollection(result.ToArray());
                _rulesCache.AddRange(ObserveRules.Select(i => i.Clone()));

                SelectedRule = ObserveRules.FirstOrDefault();
                if (null != SelectedRule)
                    SelectedRule.IsSelected = true;
            }, e => e.Log());

            // Only the first rule emission gives a defaults result, read from the list that this
            // emission filled. That works when the feed notifies subscribers in the order they
            // subscribed, because the init stream comes ahead of this one in the merge below.
            var observeDefaults = _observeRules
                .Select(it =>
                    Result.ReturnWithDefaults(new FilterSourceResultData(
                        ObserveRules.ToDictionary(k => k.Id,
                            v => v.EventTypes
                                .Where(et => et.IsSelected)
                                .Select(et => et.Id)
                                .ToArray()))),
                    e => e.Log())
                .Take(1);

            var observeEventTypesSelectionSwitch = EventTypesSelectionSwitchCommand
                .DoSafe(it =>
                {
                    // A switch with no rule selected is ignored.
                    SelectedRule?.SwitchSelection(it);
                }, e => e.Log());

            var observeEnableEventType = EnableEventTypeCommand
                .DoSafe(_ => ObserveRules.ForEach(it => it.UpdateEventTypeSelection(), e => e.Log()),
                    e => e.Log());

            var observeSelectRule = SelectRuleCommand
                .DoSafe(rule =>
                {
                    // Only one item carries the selection flag at a time: the old one is cleared
                    // before the new one is set.
                    if (SelectedRule != null)
                        SelectedRule.IsSelected = false;

                    SelectedRule = rule;
                    SelectedRule.IsSelected = true;
                }, e => e.Log());

            // Every stream is merged so that its handler runs while the result is subscribed; only
            // the defaults and apply streams carry data, and the rest report a skip.
            return Result.Merge(
                observeInitSources.Select(_ => Result.SkipReturn()),
                observeDefaults,
                observeEventTypesSelectionSwitch.Select(_ => Result.SkipReturn()),
                observeSelectRule.Select(_ => Result.SkipReturn()),
                observeClearCache.Select(_ => Result.SkipReturn()),
                observeEnableEventType.Select(_ => Result.SkipReturn()),
                observeApplySource.Select(data => Result.ReturnWithApplySource(new FilterSourceResultData(data)))
            );
        }

        #endregion public
    }
}
