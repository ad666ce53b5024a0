/*
 * Holds per-type event counters for one rule: a Common counter added here and further typed
 * counters added by subclasses. Events, resets and backup restores are forwarded to every counter,
 * with errors logged through a callback. GenModel starts a histogram model with the rule id, the
 * Common histogram and a UTC timestamp. Overrides then set TypedHistograms.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ixnotro.Common.Models;
using UtilsCommon;
using Loggers;

namespace Player.Pipe.PlayerPipes.EventsProcessor.Histograms.Countings
{
    class CounterHistogram
    {
        /// <summary>
        /// Fixed at construction and copied into every generated model, so each histogram can be
        /// tied to its rule.
        /// </summary>
        readonly Guid _ruleId;
        public Guid RuleId => _ruleId;

        public Dictionary<CounterType, CounterData> Counters => _counters;

        protected Dictionary<CounterType, CounterData> _counters = new Dictionary<CounterType, CounterData>();

        public CounterHistogram(Guid id)
        {
            _ruleId = id;
            _counters.Add(CounterType.Common, new CounterData(CounterType.Common, new CommonFilterCriteria()));
        }

        internal void UpdateFromBackup(CounterHistogramModel counter)
        {
            // Inner join on counter type: only types present both here and in the backup are
            // restored, and the rest are left unchanged.
            _counters.Join(counter.Counters, i => i.Key, i => i.Key, (c,d) => new { counter = c.Value, data = d.Value })
            .ForEach(i => i.counter.UpdateFromBackup(i.data), e => { LoggerEx.Log(e); });
        }

        public void Reset()
        {
            _counters.ForEach(i => i.Value.Reset(), e => { LoggerEx.Log(e); });
        }

        public void SceneReset()
        {
            _counters.ForEach(i => i.Value.ResetScene(), e => { LoggerEx.Log(e); });
        }
        
        public void Update(EventModel[] events)
        {
            _counters.ForEach(i =>  i.Value.Update(events), e => { LoggerEx.Log(e); });
        }

        public virtual Dictionary<CounterType, int> GetCounters()
        {
            // Builds a new dictionary, so callers get a snapshot of the counts that later updates
            // do not change.
            return _counters.ToDictionary(i => i.Key, i => i.Value.Counter);
        }

        internal virtual HistogramModelData GenModel()
        {
            var result = new HistogramModelData();
            
            var common = _counters[CounterType.Common].GenModel();

            result.RuleId = _ruleId;
            result.CommonHistogram = common;
            // The timestamp records when the model was generated, not when its events arrived.
            result.Timestamp = DateTime.UtcNow;
            return result;
        }
    }
}
