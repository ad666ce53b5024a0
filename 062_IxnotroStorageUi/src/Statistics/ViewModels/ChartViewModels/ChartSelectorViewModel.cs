/*
 * Drives the chart-source picker by turning the latest chart legends and rule models into a list
 * of selectable sources, each with its event types, and by turning user commands into results.
 * Start wires everything into one merged stream, and nothing is rebuilt or handled until that
 * stream is subscribed. UpdateRules, OnSelectRuleCommand and OnApplySource share SelectedRule and
 * ObserveRules, and each rebuild resets the selection to the first source. Only an applied source
 * yields a chart legend; the other streams emit skip results.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Ixnotro.Common.Models;
using Ixnotro.Storage.Configs;
using Ixnotro.Storage.Ui.Statistics.ViewModels.SourceUtils;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using Result = Ixnotro.Storage.Ui.Results.ChartSelectorViewModel.Result;

namespace Ixnotro.Storage.Ui.Statistics.ViewModels.ChartViewModels
{
    class ChartSelectorViewModel : System.Windows.DependencyObject
    {
        /// <summary>
        /// The source currently picked; UpdateRules and OnSelectRuleCommand keep its Selected flag
        /// in step with this value.
        /// </summary>
        public static readonly System.Windows.DependencyProperty SelectedRuleProperty = PropDpEx.Register("SelectedRule",
            typeof(ChartSourceViewModel), typeof(ChartSelectorViewModel), (o, e) => { });
        
        public ChartSourceViewModel SelectedRule
        {
            get => (ChartSourceViewModel) GetValue(SelectedRuleProperty);
            set => SetValue(SelectedRuleProperty, value);
        }
        
        /// <summary>
        /// True while fewer than 10 event types across all sources are marked used; it starts false
        /// until the list is first built.
        /// </summary>
        public static readonly System.Windows.DependencyProperty CanAddProperty = 
            PropDpEx.Register("CanAdd", typeof(bool), typeof(ChartSelectorViewModel), (o, e) => { });
        
        public bool CanAdd
        {
            get => (bool) GetValue(CanAddProperty);
            set => SetValue(CanAddProperty, value);
        }

        private readonly IObservable<RuleModel[]> _observeRules;
        private readonly IObservable<StatisticsChartLegendModel[]> _observeCharts;

        public IObservableCommand<object> ClearCacheCommand { get; }
        public IObservableCommand<ChartSourceViewModel> SelectRuleCommand { get; }
        public IObservableCommand<ChartSourceEventViewModel> EnableEventTypeCommand { get; }
        public IObservableCommand<object> ApplySourceCommand { get; }

        public ObservableRangeCollection<ChartSourceViewModel> ObserveRules { get; }

        public ChartSelectorViewModel(IObservable<RuleModel[]> observeRules, IObservable<StatisticsChartLegendModel[]> observeCharts)
        {
            _observeRules = observeRules;
            _observeCharts = observeCharts;
            ClearCacheCommand = new SubjectCommand<object>();
            SelectRuleCommand = new SubjectCommand<ChartSourceViewModel>();
            EnableEventTypeCommand = new SubjectCommand<ChartSourceEventViewModel>();
            ApplySourceCommand = new SubjectCommand<object>();
            ObserveRules = new ObservableRangeCollection<ChartSourceViewModel>();
            CanAdd = false;
        }

        public System.IObservable<Result> Start()
        {
            // CombineLatest waits until both charts and rules have emitted once, then rebuilds the
            // whole list on every later emission from either.
            var observeSources =  _observeCharts
                .CombineLatest(_observeRules, (conf, sources) => new{conf, sources})
                .DoSafe(it => { UpdateRules(it.conf, it.sources); }, e => { Loggers.LoggerEx.Log(e); });

            var observeCanAdd = ObserveRules.ObserveCollectionChanged()
                .DoSafe(_ =>
                {
                    // Example: 9 used event types give true and 10 give false. This runs only when
                    // the collection changes, so a flag set by OnApplySource is counted at the
                    // next rebuild.
                    CanAdd = ObserveRules
                        .SelectMany(i => i.EventTypes)
                        .Count(i => i.EventTypeUsed) < 10;
                }, e => { Loggers.LoggerEx.Log(e); });
            
            var observeCleaCache = ClearCacheCommand.DoSafe(_ =>
            {
                // Clears the picked event types in every source but leaves the EventTypeUsed flags
                // untouched.
                ObserveRules.ForEach(it => { it.DeselectAll(); }, e => { Loggers.LoggerEx.Log(e); });
            }, e => { Loggers.LoggerEx.Log(e); });

            // OnApplySource returns null when nothing is selected, and those nulls are dropped so
            // no empty legend reaches the result.
            var observeApplySource = ApplySourceCommand
                .Select(_ => OnApplySource(), e => { Loggers.LoggerEx.Log(e); })
                .Where(it => it != null);
            
            var observeSelectedRule = SelectRuleCommand.DoSafe(OnSelectRuleCommand, e => { Loggers.LoggerEx.Log(e); });
            
            // Only applied legends produce a chart result; the other streams are merged in so that
            // their side effects run while the result is subscribed.
            return Result.Merge(
                observeCanAdd.Select(_ => Result.SkipReturn()),
                observeSources.Select(_ => Result.SkipReturn()),
                observeCleaCache.Select(_ => Result.SkipReturn()),
                observeSelectedRule.Select(_ => Result.SkipReturn()),
                observeApplySource.Select(Result.ReturnWithSetChart)
                );
        }

        
        
        /// <summary>
        /// Clears the previous source and its event selections first, so only the new source shows
        /// as selected.
        /// </summary>
        private void OnSelectRuleCommand(ChartSourceViewModel rule)
        {
            if (SelectedRule != null)
            {
                SelectedRule.Selected = false;
                SelectedRule.DeselectAll();
            }

            SelectedRule = rule;
            SelectedRule.Selected = true;
        }

        private StatisticsChartLegendModel OnApplySource()
        {
            
            // Takes the first selected event type of the selected source; a missing source or no
            // selected event gives null.
            var event1 = SelectedRule?.EventTypes.FirstOrDefault(it => it.Selected);
            if (event1 == null) return null;
            
            var leg = new StatisticsChartLegendModel(SelectedRule.SourceId, SelectedRule.SourceName, event1.EventType, true);
            // Marks the event type as charted so that it is counted and shown as used.
            event1.EventTypeUsed = true;
            return leg;
        }
        
        private void UpdateRules(StatisticsChartLegendModel[] chartModels, RuleModel[] ruleModels)
        {   
            // The old source view models are discarded, and the selection is reset below to the
            // first new one.
            ObserveRules.Clear();
            
            var m = ruleModels
                .Select(kv =>
                {
                    // Blank or whitespace names show as Scene. Each view model gets the shared
                    // SelectRuleCommand so the view can select it.
                    var rule = new ChartSourceViewModel(kv.RuleType, kv.Id, string.IsNullOrWhiteSpace(kv.Name) ? "Scene" : kv.Name, SelectRuleCommand);
                    // Inner join of this source's event types with legends that have the same
                    // SourceId and EventType. Each match marks the event type used, so a chart
                    // already shown for event 3 of a source is still flagged after a rebuild.
                    rule.EventTypes.Join(chartModels.Where(c => c.SourceId == kv.Id), 
                        x=> x.EventType, 
                        i=> i.EventType, 
                        (ev, c) => ev)
                            .ForEach(i=>{ i.EventTypeUsed = true; }, e => { Loggers.LoggerEx.Log(e); });
                    return rule;
                }, e => { Loggers.LoggerEx.Log(e); });

            ObserveRules.AddCollection(m.ToArray());
            // An empty rule list leaves SelectedRule null, which OnApplySource treats as nothing
            // to apply.
            SelectedRule = ObserveRules.FirstOrDefault();
            if (SelectedRule != null)
            {
                SelectedRule.Selected = true;
            }
        }
    }
}
