using System;
using System.Collections.ObjectModel;
using VeldaNia.Common;
using VAnalytics.VaCommon.Shapes;

namespace VAnalytics.CYVIVIA.Adapters
{
    /// <summary>
    /// Edits a rule region: its outline, name and the rules checked inside it. Times are in
    /// milliseconds.
    /// </summary>
    public class RuleRegion : Adapter<CYVIVIA.Model.RuleRegion>
    {
        private string _name;
        private bool _isCashDeskRule;
        private bool _isQueueRule;
        private bool _isCrowdRule;
        private int _crowdSizeMin;
        private double _timeTriggerCrowd;
        private bool _isLoiteringRule;
        private double _loiteringRuleTime;

        public int id;
        public Guid guid = Guid.NewGuid();

        public ObservableCollection<Ellipse> Nodes { get; } = new ObservableCollection<Ellipse>();

        /// <summary>
        /// A new region is the square (10,10)-(110,110).
        /// </summary>
        public RuleRegion()
        {
            _data = new CYVIVIA.Model.RuleRegion { guid = guid };
            Nodes.Add(new Ellipse { X = 10, Y = 10 });
            Nodes.Add(new Ellipse { X = 110, Y = 10 });
            Nodes.Add(new Ellipse { X = 110, Y = 110 });
            Nodes.Add(new Ellipse { X = 10, Y = 110 });
        }

        public string Name { get => _name; set => Set(ref _name, value, nameof(Name)); }
        public bool IsCashDeskRule { get => _isCashDeskRule; set => Set(ref _isCashDeskRule, value, nameof(IsCashDeskRule)); }
        public bool IsQueueRule { get => _isQueueRule; set => Set(ref _isQueueRule, value, nameof(IsQueueRule)); }
        public bool IsCrowdRule { get => _isCrowdRule; set => Set(ref _isCrowdRule, value, nameof(IsCrowdRule)); }
        public int CrowdSizeMin { get => _crowdSizeMin; set => Set(ref _crowdSizeMin, value, nameof(CrowdSizeMin)); }
        public double TimeTriggerCrowd { get => _timeTriggerCrowd; set => Set(ref _timeTriggerCrowd, value, nameof(TimeTriggerCrowd)); }
        public bool IsLoiteringRule { get => _isLoiteringRule; set => Set(ref _isLoiteringRule, value, nameof(IsLoiteringRule)); }
        public double LoiteringRuleTime { get => _loiteringRuleTime; set => Set(ref _loiteringRuleTime, value, nameof(LoiteringRuleTime)); }

        public override void Apply()
        {
            _data.id = id;
            _data.guid = guid;
            _data.name = Name;
            _data.points = Polygon.ToVector(Nodes);
            _data.rules.cashDeskRule.enable = IsCashDeskRule ? 1 : 0;
            _data.rules.queueRule.enable = IsQueueRule ? 1 : 0;
            _data.rules.queueRule.crowdEnable = IsCrowdRule ? 1 : 0;
            _data.rules.queueRule.crowdSizeMin = CrowdSizeMin;
            _data.rules.queueRule.timeTriggerCrowd = TimeTriggerCrowd;
            _data.rules.loiteringRule.enable = IsLoiteringRule ? 1 : 0;
            _data.rules.loiteringRule.time = LoiteringRuleTime;
            base.Apply();
        }

        public override void Back()
        {
            id = _data.id;
            guid = _data.guid;
            Name = _data.name;
            Polygon.FillNodes(Nodes, _data.points);
            IsCashDeskRule = _data.rules.cashDeskRule.enable != 0;
            IsQueueRule = _data.rules.queueRule.enable != 0;
            IsCrowdRule = _data.rules.queueRule.crowdEnable != 0;
            CrowdSizeMin = _data.rules.queueRule.crowdSizeMin;
            TimeTriggerCrowd = _data.rules.queueRule.timeTriggerCrowd;
            IsLoiteringRule = _data.rules.loiteringRule.enable != 0;
            LoiteringRuleTime = _data.rules.loiteringRule.time;
            base.Back();
        }
    }
}
