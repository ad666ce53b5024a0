/*
 * Face lifetime tracker with male, female and unknown entries, each filtered with FaceCriteria.
 * After the Common lifetime is written, each entry's lifetime histogram goes into the typed
 * histogram with the same type.
 */
using Loggers;
using Ixnotro.Common.Models;

namespace Player.Pipe.PlayerPipes.EventsProcessor.Histograms.Countings
{
    class FaceLiveTime : CommonLiveTime
    {
        public FaceLiveTime()
        {
            _liveTimes.Add(CounterType.FaceMale, new LiveTimeData(CounterType.FaceMale, new FaceCriteria()));
            _liveTimes.Add(CounterType.FaceFemale, new LiveTimeData(CounterType.FaceFemale, new FaceCriteria()));
            _liveTimes.Add(CounterType.Unknown, new LiveTimeData(CounterType.Unknown, new FaceCriteria()));
        }

        public override HistogramModelData GenModel(HistogramModelData histModel)
        {
            // The base call comes first because it stores the Common lifetime and returns the same
            // model that GenFor then fills.
            var result = base.GenModel(histModel);
            GenFor(CounterType.FaceMale, result);
            GenFor(CounterType.FaceFemale, result);
            GenFor(CounterType.Unknown, result);
            return result;
        }
    }
}
