using Loggers;
using Ixnotro.Common.Models;
using Player.Contracts.HistogramsAndCountingsModel;

namespace Player.Pipe.PlayerPipes.EventsProcessor.Histograms.Countings
{
    /// <summary>
    /// Male, Female and Unknown match FacePresetCounter's typed histograms one to one, so each
    /// lifetime finds its target.
    /// </summary>
    class FaceLiveTime : CommonLiveTime
    {
        public FaceLiveTime()
        {
            _liveTimes.Add(CounterType.Male, new LiveTimeData(CounterType.Male, new FaceCriteria()));
            _liveTimes.Add(CounterType.Female, new LiveTimeData(CounterType.Female, new FaceCriteria()));
            _liveTimes.Add(CounterType.Unknown, new LiveTimeData(CounterType.Unknown, new FaceCriteria()));
        }

        public override HistogramModelData GenModel(HistogramModelData histModel)
        {
            var result = base.GenModel(histModel);
            // The order of these calls does not matter, because each one writes a different typed
            // histogram.
            GenFor(CounterType.Male, result);
            GenFor(CounterType.Female, result);
            GenFor(CounterType.Unknown, result);
            return result;
        }
    }
}
