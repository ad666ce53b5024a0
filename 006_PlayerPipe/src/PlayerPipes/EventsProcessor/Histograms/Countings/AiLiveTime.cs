/*
 * Tracks object lifetimes for AI pedestrian, vehicle and unknown types, alongside the Common entry
 * added by the base constructor. When a model is built, each type's lifetime histogram is copied
 * into the typed histogram with the same type.
 */
using Ixnotro.Common.Models;

namespace Player.Pipe.PlayerPipes.EventsProcessor.Histograms.Countings
{
    class AiLiveTime : CommonLiveTime
    {
        public AiLiveTime()
        {
            // The base constructor runs first and has already added Common, so adding Common here
            // again would make Dictionary.Add throw.
            _liveTimes.Add(CounterType.AiPedestrian, new LiveTimeData(CounterType.AiPedestrian, new AiFilterCriteria()));
            _liveTimes.Add(CounterType.AiVehicle, new LiveTimeData(CounterType.AiVehicle, new AiFilterCriteria()));
            _liveTimes.Add(CounterType.Unknown, new LiveTimeData(CounterType.Unknown, new AiFilterCriteria()));
        }

        public override HistogramModelData GenModel(HistogramModelData histModel)
        {
            var result = base.GenModel(histModel);
            GenFor(CounterType.AiPedestrian, result);
            GenFor(CounterType.AiVehicle, result);
            GenFor(CounterType.Unknown, result);
            return result;
        }
    }
}
