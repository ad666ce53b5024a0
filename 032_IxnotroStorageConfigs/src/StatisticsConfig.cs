/*
 * Holds statistics settings (heatmap, trackmap and chart legend entries) inside a nested Config
 * reached through Conf0. Create builds the wrapper, and GetValid unwraps it for conversion.
 */
namespace Ixnotro.Storage.Configs
{
	public class StatisticsConfig
	{
		public Config Conf0 { get; set; }

		public class Config
		{
			public HeatmapConfig HeatMap { get; set; }
			public TrackmapConfig TrackMap { get; set; }
			public StatisticsChartLegendConfig[] StatisticsCharts { get; set; }
		}

		internal static Config GetValid(StatisticsConfig conf)
		{
			// Returns Conf0 unchanged, so the result is null when Conf0 was never set.
			return conf.Conf0;
		}

		public static StatisticsConfig Create(HeatmapConfig heatMap, TrackmapConfig trackMap, StatisticsChartLegendConfig[] statisticsCharts)
		{
			return new StatisticsConfig{Conf0=new Config{HeatMap = heatMap, StatisticsCharts = statisticsCharts, TrackMap = trackMap}};
		}
	}
}
