/*
 * Counts events for one rule in a Common counter plus female, male and unknown face counters. Its
 * histogram model's typed list holds the three face histograms.
 */
using System;
using System.Linq;

using Loggers;
using Ixnotro.Common.Models;

namespace Player.Pipe.PlayerPipes.EventsProcessor.Histograms.Countings
{
    class FacePresetCounter : CounterHistogram
    {
        public FacePresetCounter(Guid id) : base(id)
        {
            _counters.Add(CounterType.FaceFemale, new CounterData(CounterType.FaceFemale, new FaceCriteria()));
            _counters.Add(CounterType.FaceMale, new CounterData(CounterType.FaceMale, new FaceCriteria()));
            _counters.Add(CounterType.Unknown, new CounterData(CounterType.Unknown, new FaceCriteria()));

            // Logs 4: the Common counter from the base constructor plus the three face counters.
            LoggerEx.Log($"Face preset counters    count:{_counters.Count}", "");
        }

        internal override HistogramModelData GenModel()
        {
            var result = base.GenModel();
            // Common is excluded because base.GenModel already stored it as CommonHistogram.
            result.TypedHistograms = _counters.Where(i => i.Key != CounterType.Common).Select(i => i.Value.GenModel()).ToArray();
            return result;
        }
    }
}
