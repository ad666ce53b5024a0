/*
 * Counts events for one rule in a Common counter plus AI pedestrian and vehicle counters. It
 * builds a histogram model with one typed histogram for each non-Common type.
 */
using System;
using System.Linq;
using Ixnotro.Common.Models;
using Loggers;

namespace Player.Pipe.PlayerPipes.EventsProcessor.Histograms.Countings
{
    class AiPresetCounter : CounterHistogram
    {
        public AiPresetCounter(Guid id) : base(id)
        {
            _counters.Add(CounterType.AiPedestrian, new CounterData(CounterType.AiPedestrian, new AiFilterCriteria()));
            _counters.Add(CounterType.AiVehicle, new CounterData(CounterType.AiVehicle, new AiFilterCriteria()));

            // Logs 3 here: Common from the base constructor plus the two counters added above.
            LoggerEx.LogDebug1($"Ai preset counters    count:{_counters.Count}");
        }

        internal override HistogramModelData GenModel()
        {
            var result = base.GenModel();
            // Common is excluded since base.GenModel already set it as CommonHistogram; the array
            // follows the dictionary's enumeration order.
            result.TypedHistograms = _counters.Where(i => i.Key != CounterType.Common).Select(i => i.Value.GenModel()).ToArray();
            return result;
        }
    }
}
