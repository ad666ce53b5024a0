/*
 * Overhead-view variant of the AI lifetime tracker. Besides Common it holds only pedestrian and
 * unknown entries, both filtered with overhead criteria.
 */
using Ixnotro.Common.Models;

namespace Player.Pipe.PlayerPipes.EventsProcessor.Histograms.Countings
{
    class AiOverheadLiveTime : CommonLiveTime
    {
        public AiOverheadLiveTime()
        {
            _liveTimes.Add(CounterType.AiPedestrian, new LiveTimeData(CounterType.AiPedestrian, new AiOverheadFilterCriteria()));
            _liveTimes.Add(CounterType.Unknown, new LiveTimeData(CounterType.Unknown, new AiOverheadFilterCriteria()));
        }

        public override HistogramModelData GenModel(HistogramModelData histModel)
        {
            var result = base.GenModel(histModel);
            // There is no vehicle entry here; asking GenFor for a type missing from the lifetime
            // dictionary would throw on its indexer.
            GenFor(CounterType.AiPedestrian, result);
            GenFor(CounterType.Unknown, result);
            return result;
        }
    }
}
