using System;
using System.Collections.Generic;
using System.Linq;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Common.Models;
using Newtonsoft.Json;
using Ixnotro.Communication.Common;
using Ixnotro.Storage.Interfaces.Types;
using Loggers;
using UtilsDisposables;

namespace Ixnotro.Communication.Core.Models
{
	public static class EventModelsCollectionEx
	{
		/// <summary>
		/// Lower bounds of age bands mapped to single-bit flags, so a band can be tested as a bit.
		/// </summary>
		static readonly Dictionary<int, int> _agesMap = new Dictionary<int, int>
		{
			[0] = 1,
			[25] = 2,
			[35] = 4,
			[45] = 8,
			[55] = 16,
			[65] = 32,
		};

		/// <summary>
		/// Returns null when the pack yields no events, so callers must handle a missing request.
		/// </summary>
		public static RequestAnalytics Convert(this StorageEventsPack pack, string cloudId, Func<Guid?, string> ruleId)
		{
			var events = pack.Events.Select(it =>
			{
				var suborigin = (int)it.SubOrigin;
				// For face events the suborigin is rebuilt as packed bytes: gender flag in byte 1,
				// age-band flag in byte 2.
				if (it.Origin == OriginsModels.Face)
				{
					// On little-endian hardware, a male aged 30 gives bytes {0,1,2,0}, which is
					// 0x00020100 = 131328.
					suborigin = BitConverter.ToInt32(new[] {
						(byte)0,
						(byte)(  it.Gender == GenderModels.Male
								? 1 : it.Gender == GenderModels.Female
									? 2 : 4),
						(byte)_agesMap.TakeWhile(i => i.Key <= it.Age).Last().Value,
						(byte)0,
					}, 0);
				}
				// Missing snapshot or recording indexes are sent as the string "0"; a missing rule
				// id is passed to ruleId as null.
				return new RequestAnalyticsEvents(cloudId, ruleId(it.Rule?.Id), (int)it.EventType, (int)it.Origin, suborigin, it.Age, (int)it.Gender, it.ObjectNumber, it.EventTime, it.Snapshot?.Index.ToString() ?? "0", it.Recording?.Index.ToString() ?? "0",
					it.ObjectFrame != null
						? new MetaData(it.ObjectFrame, it.Speed)
						: null
				);
			}, e => e.Log());
			// Forces the lazy projection here, so conversion failures surface at this point.
			var eventsArray = events.ToArray<RequestAnalyticsEvents>();

			if (eventsArray.Length == 0)
				return null;

			// Null counter lists become empty arrays so the request constructor never receives
			// null.
			var counters = pack.RulesCounter ?? new CommonCounter[0];
			var typed = pack.TypedCounters ?? new TypedCounter[0];

			return new RequestAnalytics(eventsArray, counters, typed);
		}
	}

	public class MetaData
	{
		public double[] coords { get; }
		public double speed { get; }
		public MetaData(double[] coords, double speed)
		{
			// Coordinates are rounded to two decimals with banker's rounding, so 0.125 becomes
			// 0.12.
			this.coords = coords.Select(d => Math.Round(d, 2, MidpointRounding.ToEven)).ToArray();
			this.speed = speed;
		}
	}
	public class RequestTypedCounter
	{
		public int counter_type { get; }
		public int count { get; }
		public RequestTypedCounter(int counterType, int count)
		{
			this.counter_type = counterType;
			this.count = count;
		}
	}
	public class RequestAnalytics
	{
		public RequestAnalytics(RequestAnalyticsEvents[] events, CommonCounter[] counters, TypedCounter[] typed)
		{
			this.events = events;
			// ToDictionary throws if two counters share a RuleId.
			this.counters = counters.ToDictionary(i => i.RuleId, i => i.Count);
			// Typed counters are grouped per rule, so duplicate RuleIds are allowed here.
			this.typed_counters = typed.GroupBy(i => i.RuleId).ToDictionary(i => i.Key, i => i.Select(v => new RequestTypedCounter((int)v.CounterType, v.Count)).ToArray());
		}
		public RequestAnalyticsEvents[] events { get; }
		public Dictionary<string, int> counters { get; }
		public Dictionary<string, RequestTypedCounter[]> typed_counters { get; }
	}


	public class RequestAnalyticsEvents
	{
		public RequestAnalyticsEvents(string channelId, string sourceId, int eventType, int eventOrigin, int eventSubOrigin, int age, int gender, int? objectId, DateTime eventTime, string snapshotId, string recordId, MetaData metaData)
		{
			this.event_age = age;
			this.event_gender = gender;
			this.event_suborigin = eventSubOrigin;

			this.channel_id = channelId;
			this.source_id = sourceId;
			this.event_type = eventType;
			this.event_origin = eventOrigin;

			this.object_id = objectId;
			this.event_time = eventTime;
			this.snapshot_id = snapshotId;
			this.record_id = recordId;
			this.meta_data = metaData;
		}

		public string channel_id { get; }
		public string source_id { get; }
		public int event_type { get; }
		public int event_origin { get; }
		public int event_suborigin { get; }
		public int event_age { get; }
		public int event_gender { get; }
		public int? object_id { get; }
		public string snapshot_id { get; }
		public string record_id { get; }
		public MetaData meta_data { get; }
		public DateTime event_time { get; }
	}
}
