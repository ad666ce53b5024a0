using Ixnotro.Common.Models;
using UtilsCommon;
using System;
using System.Collections.Generic;

namespace Ixnotro.Common.Types
{
    [Serializable]
    public class AnalyticsEventsPack
    {
        private readonly List<AnalyticsEvent> _events = new List<AnalyticsEvent>();
        public IReadOnlyList<AnalyticsEvent> Events => _events;
        public Guid ChannelId { get; }
        public CommonCounter[] Counters { get; }
        public TypedCounter[] TypedCounters { get; }

        public AnalyticsEventsPack(IEnumerable<AnalyticsEvent> events, Guid channelId, CommonCounter[] counters, TypedCounter[] typedCounters)
        {
            Counters = counters;
            ChannelId = channelId;
            TypedCounters = typedCounters;

            _events.AddRange(events);
        }
    }




    [Serializable]
    public class AnalyticsEvent
    {
        public string EventName { get; }
        public int EventFrameId { get; }
        public EventTypeModels EventType { get; }
        public OriginsModels Origin { get; }
        public OriginsSubModels SubOrigin { get; }
        public GenderModels Gender { get; }
        public int Age { get; }
        public double Speed { get; }
        public RuleModel Rule { get; }
        public ObjectModel Object { get; }
        public int? Number { get; }
        public string Description { get; }
        public DateTime EventTime { get; }
        public double EventTimestamp { get; }

        public MediaStoragePack Record { get; }
        public MediaStoragePack Snapshot { get; }

        public EventModel Model { get; }


        public AnalyticsEvent(EventModel @event, MediaStoragePack snapshot, MediaStoragePack record)
        {
            Model = @event;
            Snapshot = snapshot;
            Gender = @event.Gender;
            Age = @event.Age;
            Speed = @event.Speed;
            EventName = @event.EventName;
            EventFrameId = @event.EventFrameId;
            EventType = @event.EventType;
            Origin = @event.Origin;
            SubOrigin = @event.SubOrigin;
            Rule = @event.Rule;
            Object = @event.Object;
            Number = @event.Number;
            Description = @event.Description;
            EventTime = @event.EventTime;
            EventTimestamp = @event.EventTimestamp;
            Record = record;
        }
    }
}
