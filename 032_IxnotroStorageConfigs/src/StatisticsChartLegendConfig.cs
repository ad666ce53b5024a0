/*
 * Defines the settable form of one chart legend entry. It converts to and from the immutable
 * StatisticsChartLegendModel by copying all four fields, so a round trip keeps every value.
 */
using System;

namespace Ixnotro.Storage.Configs
{
	public class StatisticsChartLegendConfig
	{
		public Guid SourceId { get; set; }
		public string SourceName{ get; set; }
		public int EventType { get; set; }
		public bool Enabled { get; set; }
	}

	public static class StatisticsChartLegendConfigEx
	{
		/// <summary>
		/// Called on a null conf, this throws NullReferenceException when the first field is read.
		/// </summary>
		public static StatisticsChartLegendModel Convert(this StatisticsChartLegendConfig conf)
		{
			return 
				new StatisticsChartLegendModel(sourceId: conf.SourceId, sourceName: conf.SourceName, eventType: conf.EventType, enabled: conf.Enabled);
		}

		public static StatisticsChartLegendConfig Convert(this StatisticsChartLegendModel model)
		{
			return new StatisticsChartLegendConfig
			{
				EventType = model.EventType,
				SourceId = model.SourceId,
				Enabled = model.Enabled,
				SourceName = model.SourceName,
			};
		}
	}
}
