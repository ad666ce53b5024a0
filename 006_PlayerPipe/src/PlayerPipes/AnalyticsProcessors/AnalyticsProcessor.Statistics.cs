using System;
using System.Reactive.Linq;
using Ixnotro.Storage.Configs;
using Loggers;

namespace Player.Pipe.PlayerPipes.AnalyticsProcessors
{
    public partial class AnalyticsProcessor
    {
        /// <summary>
        /// Applies the heatmap grid of the statistics config, then every ResetInterval minutes
        /// collects (and resets) the heatmap and publishes it on ObserveHeatmap. Disposing the
        /// result stops the collection.
        /// </summary>
        private IDisposable RunStatistics(StatisticsConfigModel conf)
        {
            SetHeatMapSettings(conf);
            return Observable.Interval(TimeSpan.FromMinutes(conf.HeatMap.ResetInterval))
                .Select(CollectHeatMap)
                .Where(i => i != null)
                .Subscribe(_subjHeatmap.OnNext, e => LoggerEx.Log(e));
        }
    }
}
