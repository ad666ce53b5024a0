/*
 * Holds one chart legend entry for a rule and event type pair. The names, brush and hidden flag
 * are WPF dependency properties, so bindings see changes to them. The ids, the two derived keys
 * and the two commands are fixed at construction. The commands come from the caller and are typed
 * over this class, so each one carries a legend item as its parameter.
 */
using System;
using System.Windows;
using System.Windows.Media;
using UtilsWpf;

namespace Ixnotro.Storage.Ui.Statistics.ViewModels.ChartViewModels
{
    internal class ChartItemLegendViewModel : DependencyObject
    {
        public static readonly DependencyProperty IsHiddenProperty = PropDpEx.Register<bool>(nameof(IsHidden), false);

        public bool IsHidden
        {
            get => (bool)GetValue(IsHiddenProperty);
            set => SetValue(IsHiddenProperty, value);
        }

        public static readonly DependencyProperty RuleNameProperty = 
            PropDpEx.Register(nameof(RuleName));

        public string RuleName
        {
            get => (string) GetValue(RuleNameProperty);
            set => SetValue(RuleNameProperty, value);
        }

        public static readonly DependencyProperty EventTypeNameProperty = PropDpEx.Register(nameof(EventTypeName));

        public string EventTypeName
        {
            get => (string) GetValue(EventTypeNameProperty);
            set => SetValue(EventTypeNameProperty, value);
        }

        public static readonly DependencyProperty ColorProperty = PropDpEx.Register(nameof(Color));

        public Brush Color
        {
            get => (Brush) GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public Guid RuleId { get; }

        public int EventType { get; }

        public IObservableCommand<ChartItemLegendViewModel> RemoveChartCommand { get; }

        public IObservableCommand<ChartItemLegendViewModel> SwitchHiddenCommand { get; }

        public string ChartId { get; }

        public string ChartTypeName { get; }

        public ChartItemLegendViewModel(Guid ruleId, string ruleName, int eventType, string eventTypeName, bool isHidden, IObservableCommand<ChartItemLegendViewModel> removeChartCommand, IObservableCommand<ChartItemLegendViewModel> switchHiddenCommand)
        {
            RuleId = ruleId;
            RuleName = ruleName;
            EventType = eventType;
            EventTypeName = eventTypeName;
            IsHidden = isHidden;
            // The Guid's default 36-character text is followed directly by the event type digits;
            // for example, type 12 appends "12". Both keys are computed once here and do not
            // follow later changes to RuleName or EventTypeName.
            ChartId = $"{ruleId}{eventType}";
            ChartTypeName = ruleName + eventTypeName;
            RemoveChartCommand = removeChartCommand; 
            SwitchHiddenCommand = switchHiddenCommand;
        }
    }
}
