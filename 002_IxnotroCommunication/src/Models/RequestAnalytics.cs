/*
 * Builds the analytics upload payload from a stored events pack. Each stored event becomes a flat
 * record with integer enum codes and string ids, and the rule counters become a dictionary keyed
 * by rule id. The caller supplies the cloud channel id and a function that turns an optional rule
 * Guid into a source id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixnotro.Common.Models;
using Ixnotro.Storage.Interfaces.Types;

namespace Ixnotro.Communication.Models
{

    public static class EventModelsCollectionEx
    {
        /// <summary>
        /// ruleId receives null when an event has no rule, so the supplied delegate must accept
        /// null.
        /// </summary>
        public static RequestAnalytics Convert(this StorageEventsPack pack, string cloudId, Func<Guid?, string> ruleId)
        {
            // A missing snapshot or recording yields the string "0" rather than null. An
            // ObjectFrame, when present, is wrapped as MetaData coords; otherwise meta data stays
            // null.
            var events = pack.Events.Select(it =>
                    new RequestAnalyticsEvents(
                        cloudId,
                        ruleId(it.Rule?.Id),
                        (int) it.EventType,
                        (int) it.Origin,
                        (int) it.SubOrigin,
                        it.ObjectNumber,
                        it.EventTime,
                        it.Snapshot?.Index.ToString() ?? "0",
                        it.Recording?.Index.ToString() ?? "0",
                        it.ObjectFrame != null ? new MetaData(it.ObjectFrame) : null))
                .ToArray();

            // A null RulesCounter gives an empty array rather than null, which the
            // RequestAnalytics constructor relies on because it groups the array without a null
            // check.
            var counters = pack.RulesCounter?.Select(i => new StringIntModel(i.Id.ToString(), i.Value)).ToArray() ?? new StringIntModel[0];

            return new RequestAnalytics(events, counters);
        }
    }

    /// <summary>
    /// Wraps the object coordinates, keeping the given array reference as is.
    /// </summary>
    public class MetaData
    {
        public double[] coords { get; }

        public MetaData(double[] coords)
        {
            this.coords = coords;
        }
    }

    public class RequestAnalytics
    {
        public RequestAnalytics(RequestAnalyticsEvents[] events, StringIntModel[] counters)
        {
            this.events = events;
            // Duplicate ids collapse to the last entry: counters ("a",1) and ("a",5) give {"a":
            // 5}.
            this.counters = counters.GroupBy(i => i.Id)
                .ToDictionary(i => i.LastOrDefault().Id, i => i.LastOrDefault().Value);
        }

        public RequestAnalyticsEvents[] events { get; }

        public Dictionary<string, int> counters { get; }
    }

    public class RequestAnalyticsEvents
    {
        /// <summary>
        /// Assigns each argument to the matching snake_case property without validation, so null
        /// ids or meta data pass through unchanged.
        /// </summary>
        public RequestAnalyticsEvents(string channelId, string sourceId, int eventType, int eventOrigin,
            int eventSubOrigin, int? objectId, DateTime eventTime, string snapshotId, string recordId,
            MetaData metaData)
        {
            event_suborigin = eventSubOrigin;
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

        /// <summary>
        /// id аналитики
        /// </summary>
        public string channel_id { get; }

        /// <summary>
        /// id правила
        /// </summary>
        public string source_id { get; }

        /// <summary>
        /// тип события
        /// </summary>
        public int event_type { get; }

        /// <summary>
        /// источник события
        /// </summary>
        public int event_origin { get; }

        /// <summary>
        /// суб источник события
        /// </summary>
        public int event_suborigin { get; }

        /// <summary>
        /// id найденного объекта
        /// </summary>
        public int? object_id { get; }

        public string snapshot_id { get; }

        public string record_id { get; }

        /// <summary>
        /// координаты объекта
        /// </summary>
        public MetaData meta_data { get; }

        /// <summary>
        /// время 
        /// </summary>
        public DateTime event_time { get; }
    }
}
