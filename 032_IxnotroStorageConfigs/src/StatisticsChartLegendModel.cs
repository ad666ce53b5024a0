/*
 * Immutable chart legend entry with value equality over all four fields. The == operator and both
 * Equals overloads go through the private static Equals helper, and GetHashCode covers the same
 * field set.
 */
using System;

namespace Ixnotro.Storage.Configs
{
	public class StatisticsChartLegendModel
		: IEquatable<StatisticsChartLegendModel>
	{
		public Guid SourceId { get; }
		public string SourceName{ get; }
		public int EventType { get; }
		public bool Enabled { get; }

		public StatisticsChartLegendModel(Guid sourceId, string sourceName, int eventType, bool enabled)
		{
			SourceId = sourceId;
			SourceName = sourceName;
			EventType = eventType;
			Enabled = enabled;
		}

		/// <summary>
		/// Inside this class the call binds to the typed private static Equals rather than
		/// object.Equals, so it never loops back into ==.
		/// </summary>
		public static bool operator == (StatisticsChartLegendModel m1, StatisticsChartLegendModel m2)
		{
			return Equals(m1, m2);
		}

		public static bool operator != (StatisticsChartLegendModel m1, StatisticsChartLegendModel m2)
		{
			return !(m1 == m2);
		}

		public override bool Equals(object obj)
		{
			return
				obj is StatisticsChartLegendModel && Equals(this, (StatisticsChartLegendModel) obj);
		}

		public override int GetHashCode()
		{
			// Hashes the same four fields that equality compares, so equal models get equal
			// hashes.
			return new Tuple<Guid, string, int, bool>(SourceId, SourceName, EventType, Enabled).GetHashCode();
		}

		static bool Equals(StatisticsChartLegendModel m1, StatisticsChartLegendModel m2)
		{
			if(ReferenceEquals(m1, m2)) return true;
			if(ReferenceEquals(m1, null)) return false;
			if(ReferenceEquals(m2, null)) return false;
			return
				m1.SourceId == m2.SourceId
				&& m1.SourceName == m2.SourceName
				&& m1.EventType == m2.EventType
				&& m1.Enabled == m2.Enabled;
		}

		public bool Equals(StatisticsChartLegendModel other)
		{
			return this == other;
		}
	}
}
