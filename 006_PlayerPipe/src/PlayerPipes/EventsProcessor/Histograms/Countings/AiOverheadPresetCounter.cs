/*
 * Counts events for one rule in a Common counter plus an AI pedestrian counter that uses overhead
 * criteria. The model's typed list holds just the pedestrian histogram.
 */
using System;
using System.Linq;

using Loggers;
using Ixnotro.Common.Models;

namespace Player.Pipe.PlayerPipes.EventsProcessor.Histograms.Countings
{
    class AiOverheadPresetCounter : CounterHistogram
    {
        public AiOverheadPresetCounter(Guid id) : base(id)
        {
            _counters.Add(CounterType.AiPedestrian, new CounterData(CounterType.AiPedestrian, new AiOverheadFilterCriteria()));
        }

        internal override HistogramModelData GenModel()
        {
            var result = base.GenModel();
            // Common is left out because base.GenModel already stored it as CommonHistogram.
            result.TypedHistograms = _counters.Where(i => i.Key != CounterType.Common).Select(i => i.Value.GenModel()).ToArray();
            return result;
        }
    }
}
