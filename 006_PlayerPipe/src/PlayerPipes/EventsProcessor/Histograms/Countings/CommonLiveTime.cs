/*
 * Base lifetime tracker keyed by counter type. It always holds a Common entry, and subclasses add
 * typed entries. Update, Reset, SceneReset and backup restore fan out to every entry, each passing
 * a logging callback for errors. GenModel does not build a model; it fills lifetime histograms
 * into one that already exists. So histModel must already carry a CommonHistogram, and for
 * subclasses a TypedHistograms array.
 */
using System.Collections.Generic;
using System.Linq;

using Loggers;
using UtilsCommon;
using Ixnotro.Common.Models;

namespace Player.Pipe.PlayerPipes.EventsProcessor.Histograms.Countings
{
    class CommonLiveTime
    {
        public Dictionary<CounterType, LiveTimeData> LiveTimes => _liveTimes;
        
        protected Dictionary<CounterType, LiveTimeData> _liveTimes = new Dictionary<CounterType, LiveTimeData>();

        public CommonLiveTime()
        {
            _liveTimes.Add(CounterType.Common, new LiveTimeData(CounterType.Common, new CommonFilterCriteria()));
        }

        internal void UpdateFromBackup(CommonLiveTimeModel livetime)
        {
            // This is an inner join on counter type: only types present both here and in the
            // backup are restored. Extra backup types are ignored, and local types without a
            // backup entry keep their current state.
            _liveTimes.Join(livetime.LiveTimes, i => i.Key, i => i.Key, (l, d) => new { livetime = l.Value, data = d.Value })
            .ForEach(i => 
            {
                LoggerEx.LogDebug1($"LIVE TIME FROM BACKUP");
                i.livetime.UpdateFromBackup(i.data);
            },
            e => { LoggerEx.Log(e); });
        }

        public void Reset()
        {
            // Reset and SceneReset differ only in which LiveTimeData method they call on each
            // entry.
            _liveTimes.ForEach(i => i.Value.Reset(), e => { LoggerEx.Log(e); });
        }

        public void SceneReset()
        {
            _liveTimes.ForEach(i => i.Value.ResetScene(), e => { LoggerEx.Log(e); });
        }

        public void Update(EventModel[] events)
        {
            _liveTimes.ForEach(i => i.Value.Update(events), e => { LoggerEx.Log(e); });
        }

        public virtual HistogramModelData GenModel(HistogramModelData histModel)
        {
            var common = _liveTimes[CounterType.Common].GenModel();

            // Mutates and returns the passed-in model rather than a copy.
            histModel.CommonHistogram.LifetimeHist = common;

            return histModel;
        }

        protected void GenFor(CounterType ctrType, HistogramModelData hist)
        {
            // Matches on the enum's integer value. If no typed histogram matches, the type is
            // skipped silently. A ctrType that was never added would throw KeyNotFoundException on
            // the indexer.
            var type = hist.TypedHistograms.FirstOrDefault(i => i.ObjectType == (int)ctrType);
            if (type != null)
                type.LifetimeHist = _liveTimes[ctrType].GenModel();
        }
    }
}
