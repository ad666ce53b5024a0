using System;
using System.Linq;
using Ixnotro.Common.Models;
using Loggers;
using Player.Contracts.HistogramsAndCountingsModel;

namespace Player.Pipe.PlayerPipes.EventsProcessor.Histograms.Countings
{
    /// <summary>
    /// Adds Ai and Movement counters next to Common. Both use AiFilterCriteria, so they differ only
    /// by their CounterType.
    /// </summary>
    class AiPresetCounter : CounterHistogram
    {
        public AiPresetCounter(Guid id) : base(id)
        {
            _counters.Add(CounterType.Ai, new CounterData(CounterType.Ai, new AiFilterCriteria()));
            _counters.Add(CounterType.Movement, new CounterData(CounterType.Movement, new AiFilterCriteria()));

            LoggerEx.LogDebug1($"Ai preset counters    count:{_counters.Count}");
        }

        internal override HistogramModelData GenModel()
        {
            var result = base.GenModel();
            // Common is excluded here because base.GenModel already put it in CommonHistogram.
            result.TypedHistograms = _counters.Where(i => i.Key != CounterType.Common).Select(i => i.Value.GenModel()).ToArray();
            return result;
        }
    }
}
