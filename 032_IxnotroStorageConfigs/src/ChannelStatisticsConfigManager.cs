/*
 * Keeps one channel's statistics settings (heatmap, trackmap and chart legend entries) in a file
 * under that channel's storage config directory, and offers them as immutable models. A
 * ConfigManager owns the file and the raw StatisticsConfig. This class turns the raw change pairs
 * into model pairs for subscribers, and turns each public edit into a load, a rebuild of the whole
 * model and a save. Every edit is passed to _ctx.Invoke with a handler that logs failures.
 * Instances are made through the static Get, and Dispose releases the ConfigManager.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Models;
using UtilsCommon;
using UtilsDisposables;
using Loggers;
// ReSharper disable ArrangeStaticMemberQualifier

namespace Ixnotro.Storage.Configs
{
    public class ChannelStatisticsConfigManager : ConfigManagerBase<ChannelStatisticsConfigManager>
    {
        /// <summary>
        /// Owns the stored file and the raw config. It is registered in _disposables, so Dispose
        /// releases it together with everything else added there.
        /// </summary>
        private readonly ConfigManager<StatisticsConfig> _confManager;
        private readonly string _channelId;
        private readonly CompositeTrack _disposables = new CompositeTrack();
        /// <summary>
        /// Static, so one EventLoopScheduler serves every channel's instance of this class. It is
        /// handed to each ConfigManager and used by every edit, and an EventLoopScheduler runs its
        /// work on a single thread.
        /// </summary>
        private static readonly IScheduler _ctx;

        /// <summary>
        /// Model pairs converted from the ConfigManager's raw pairs. Conversion errors go to the
        /// log through the Select overload's handler, and the stream is shared through ReplayShare.
        /// </summary>
        public IObservable<ConfigsPair<StatisticsConfigModel>> ObserveConfig { get; }

        static ChannelStatisticsConfigManager()
        {
            _ctx = new EventLoopScheduler();
        }

        /// <summary>
        /// Passes a factory for this channel to the base class's Get, because the constructor is
        /// private and only that factory can build an instance.
        /// </summary>
        public static ChannelStatisticsConfigManager Get(string channelId)
        {
            return Get(() => new ChannelStatisticsConfigManager(channelId));
        }

        private ChannelStatisticsConfigManager(string channelId)
        {
            _channelId = channelId;
            // The file lives in StorageConfigDir/channelId under EnvironmentConfig.ConfigName.
            // DefaultConfig is passed as a method group, and the manager's name joins the type
            // name and the channel id, for example "ChannelStatisticsConfigManager_" followed by
            // the id.
            _confManager = _disposables.AddNew(new ConfigManager<StatisticsConfig>(Path.Combine(StorageEnvironmentConfig.StorageConfigDir, _channelId),
                                                                                   EnvironmentConfig.ConfigName, DefaultConfig, _ctx, $"{GetType().Name}_{channelId}"));

            // Previous goes through ?. so a pair without a previous config gives a null Previous
            // in the model pair, while Current is always converted.
            ObserveConfig = _confManager.ObserveConfig.Select(it => new ConfigsPair<StatisticsConfigModel>(it.Previous?.Convert(),
                                                                                                           it.Current.Convert()),
                                                              e =>
                                                              {
                                                                  e.Log();
                                                              })
                                        .ReplayShare();
        }

        /// <summary>
        /// Defaults are a 32 by 24 heatmap grid, a reset interval of 30, and heatmap and trackmap
        /// file saving off with 6-hour save intervals. ResetTrackmap is on, the heatmap image is
        /// not transparent and there are no chart legend entries.
        /// </summary>
        private StatisticsConfig DefaultConfig()
        {
            return StatisticsConfig.Create(new HeatmapConfig
                                           {
                                               XCells=32,
                                               YCells=24,
                                               ResetInterval=30,
                                               SaveHeatmap=false,
                                               TransparentHeatmapImage=false,
                                               SaveHeatmapFileIntervalHours=6
                                           },
                                           new TrackmapConfig
                                           {
                                               SaveTrackmap = false,
                                               SaveTrackmapFileIntervalHours = 6,
                                               ResetTrackmap = true
                                           },
                                           new StatisticsChartLegendConfig[0]);
        }

        /// <summary>
        /// Replaces the stored config with the whole given model, converted to the raw shape, in
        /// one save on the shared scheduler.
        /// </summary>
        public void Save(StatisticsConfigModel model)
        {
            _ctx.Invoke(() =>
                        {
                            _confManager.Save(model.Convert());
                        },
                        e =>
                        {
                            e.Log();
                        }
                       );
        }

        /// <summary>
        /// Reads the current raw config and converts it to a model. Every edit below calls it
        /// inside its scheduled action, so the read and the following save happen in the same step.
        /// </summary>
        private StatisticsConfigModel Load()
        {
            return _confManager.Load().Convert();
        }

        /// <summary>
        /// Updates a legend entry matched on SourceId and EventType. The name and the Enabled flag
        /// come from the argument, while the key fields are kept from the stored entry.
        /// </summary>
        public void ChangeStatisticsChart(StatisticsChartLegendModel ruleModel)
        {
            _ctx.Invoke(() =>
                        {
                            var conf = Load();
                            var currentStatsChart = conf.StatisticsCharts
                                .FirstOrDefault(i => i.SourceId == ruleModel.SourceId && i.EventType == ruleModel.EventType);
                            // With no stored entry for that source and event type, nothing is
                            // saved and the call only logs errors, if any.
                            if(currentStatsChart == null)
                                return;

                            var confModel = new StatisticsChartLegendModel(currentStatsChart.SourceId,
                                                                           ruleModel.SourceName,
                                                                           currentStatsChart.EventType,
                                                                           ruleModel.Enabled);
                            // Every entry with the same key is dropped and the rebuilt one is put
                            // first. For example, [A(s1,e1), B(s2,e1)] edited for s2/e1 becomes
                            // [B', A], so the edited entry moves to the front of the list.
                            var newModel = new StatisticsConfigModel(conf.StatisticsCharts.Where(i => i.SourceId != confModel.SourceId || i.EventType != confModel.EventType,
                                                                                                 e => {e.Log(); })
                                                                                          .StartWith(confModel)
                                                                                          .ToArray(),
                                                                     conf.HeatMap,
                                                                     conf.TrackMap);
                            _confManager.Save(newModel.Convert());
                        },
                       e =>
                       {
                           e.Log();
                       }
                       );
        }

        /// <summary>
        /// Changes only the reset interval and the two cell counts. The heatmap's save flag, save
        /// interval and transparency are copied from the stored config, and the charts and trackmap
        /// stay as they were.
        /// </summary>
        public void SetHeatmapData(int resetInterval, int xCell, int yCell)
        {
            _ctx.Invoke(() =>
                        {
                            var conf = Load();
                            
                            var newModel = new StatisticsConfigModel(conf.StatisticsCharts.ToArray(),
                                                                     new HeatmapConfigModel(resetInterval, xCell, yCell, conf.HeatMap.SaveHeatmap, conf.HeatMap.SaveHeatmapFileIntervalHours, conf.HeatMap.TransparentHeatmapImage),
                                                                     conf.TrackMap);
                            _confManager.Save(newModel.Convert());
                        },
                       e =>
                       {
                           e.Log();
                       }
                       );
        }

        /// <summary>
        /// Removes the legend entry that has the argument's SourceId and EventType. Only those two
        /// fields of the argument are read.
        /// </summary>
        public void RemoveStatisticsCharts(StatisticsChartLegendModel ruleEvId)
        {
            _ctx.Invoke(() =>
                        {
                            var conf = Load();
                            
                            var statsCharts = conf.StatisticsCharts.ToList();
                            var confChart = statsCharts.FirstOrDefault(i => i.SourceId == ruleEvId.SourceId && i.EventType == ruleEvId.EventType);
                            // Without a match nothing is saved. With a match, List.Remove takes
                            // out one item equal to the found entry, and the rest keep their
                            // order.
                            if (confChart != null)
                            {
                                statsCharts.Remove(confChart);
                                var newStatMap = new StatisticsConfigModel(statsCharts.ToArray(),
                                                                           conf.HeatMap,
                                                                           conf.TrackMap);
                                _confManager.Save(newStatMap.Convert());
                            }
                        },
                       e =>
                       {
                           e.Log();
                       }
                       );
        }

        /// <summary>
        /// Adds the given legend entry at the front of the stored list without searching for an
        /// existing entry with the same SourceId and EventType.
        /// </summary>
        public void SetStatisticsCharts(StatisticsChartLegendModel statisticsChart)
        {
            _ctx.Invoke(() =>
                        {
                            var conf = Load();
                            var newModel = new StatisticsConfigModel(conf.StatisticsCharts.StartWith(statisticsChart)
                                                                                          .ToArray(),
                                                                     conf.HeatMap,
                                                                     conf.TrackMap);
                            _confManager.Save(newModel.Convert());
                        },
                       e =>
                       {
                           e.Log();
                       }
                       );
        }

        /// <summary>
        /// Does work only on an explicit dispose. Releasing _disposables also releases the
        /// ConfigManager it owns.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(!disposing)
                return;

            Release(_disposables);
        }
    }
}
