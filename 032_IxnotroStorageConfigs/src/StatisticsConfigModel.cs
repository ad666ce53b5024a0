/*
 * Immutable statistics settings, plus conversions to and from StatisticsConfig. The constructor
 * turns a null chart list into an empty array. A config whose StatisticsCharts is null therefore
 * becomes a model with zero charts, and converting back gives an empty array instead of null.
 * Equality looks only at the chart lists and ignores their order.
 */
using System;
using System.Linq;

namespace Ixnotro.Storage.Configs
{
	public class StatisticsConfigModel
	{
		public HeatmapConfigModel HeatMap { get; }
		public TrackmapConfigModel TrackMap { get; }
		public StatisticsChartLegendModel[] StatisticsCharts { get; }

		public StatisticsConfigModel(StatisticsChartLegendModel[] statisticsCharts, HeatmapConfigModel heatMap, TrackmapConfigModel trackMap)
		{
			HeatMap = heatMap;
			TrackMap = trackMap;
			// Keeps StatisticsCharts non-null for any code that iterates it.
			StatisticsCharts = statisticsCharts ?? new StatisticsChartLegendModel[0];
		}

		public static bool operator == (StatisticsConfigModel m1, StatisticsConfigModel m2)
		{
			return Equals(m1, m2);
		}

		public static bool operator != (StatisticsConfigModel m1, StatisticsConfigModel m2)
		{
			return !(m1 == m2);
		}

		public override bool Equals(object obj)
		{
			return
				this == obj as StatisticsConfigModel;
		}

		public override int GetHashCode()
		{
			return new Tuple<StatisticsChartLegendModel[]>(StatisticsCharts).GetHashCode();
		}

		static bool Equals(StatisticsConfigModel m1, StatisticsConfigModel m2)
		{
			if(ReferenceEquals(m1, m2)) return true;
			if(ReferenceEquals(m1, null)) return false;
			if(ReferenceEquals(m2, null)) return false;
			// HeatMap and TrackMap play no part in this comparison.
			return CompareCharts(m1.StatisticsCharts, m2.StatisticsCharts);
		}

		static bool CompareCharts(StatisticsChartLegendModel[] m1, StatisticsChartLegendModel[] m2)
		{
			if(ReferenceEquals(m1, null) && ReferenceEquals(m2, null)) return true;
			if(ReferenceEquals(m1, null)) return false;
			if(ReferenceEquals(m2, null)) return false;
			if(m1.Length != m2.Length) return false;
			// Example: [A, B] and [B, A] compare equal. SourceName is not checked, so entries that
			// differ only by name still match.
			return m1.All(it => m2.Any(i =>
				i.SourceId == it.SourceId
				&& i.Enabled == it.Enabled
				&& i.EventType == it.EventType));
		}
	}

	static class StatisticsConfigEx
	{
		internal static StatisticsConfigModel Convert(this StatisticsConfig dev)
		{
			var conf = StatisticsConfig.GetValid(dev);
			// A null HeatMap throws NullReferenceException inside HeatmapEx.Convert.
			var heatmap = conf.HeatMap.Convert();
			var trackmap = conf.TrackMap.Convert();
			var charts = conf.StatisticsCharts?.Select(it => it.Convert()).ToArray();	
				return
					new StatisticsConfigModel(statisticsCharts: charts, heatMap: heatmap, trackMap: trackmap);
		}

		internal static StatisticsConfig Convert(this StatisticsConfigModel dev)
		{
			var heatmap = dev.HeatMap.Convert();
			var trackmap = dev.TrackMap.Convert();
			var charts = dev.StatisticsCharts?.Select(it => it.Convert()).ToArray();
			return StatisticsConfig.Create(heatMap: heatmap, trackMap: trackmap, statisticsCharts: charts);
		}
	}
}
