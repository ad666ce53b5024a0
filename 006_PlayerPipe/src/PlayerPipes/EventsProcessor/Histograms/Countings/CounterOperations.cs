/*
 * Splits raw events into per-CounterType arrays for the counters. Each IFilterCriteria
 * implementation keeps only Enter and Leave events and groups them by origin, and for faces also
 * by gender, under the CounterType keys it knows. FilterByIds adds the Leave events whose Number
 * is in a given id list, which LiveTimeData uses to close out the objects it tracks. The key set
 * differs between filters, so a counter can only use a filter that produces its own CounterType.
 */
using Ixnotro.Common.Models;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Player.Pipe.PlayerPipes.EventsProcessor.Histograms.Countings
{
    static class IdFilter
    {
        /// <summary>
        /// Inner join on Number, so each event is returned once per matching id and events whose
        /// Number is not in ids are dropped; then only Leave events are kept.
        /// </summary>
        public static EventModel[] LeavingFromIds(this EventModel[] evnts,int[] ids)
        {
            
            return evnts.
                Join(ids,i=>i.Number, i=>i, (e, n) => e).
                Where(i => i.EventType == EventTypeModels.Leave).ToArray();
        }
    }

    class FilteredData
    {
        public EventModel[] LeavingEvents { get; }
        public IDictionary<CounterType, EventModel[]> TypedEvents { get; }

        public FilteredData(EventModel[] leavingEvents, IDictionary<CounterType, EventModel[]> typedEvents)
        {
            LeavingEvents = leavingEvents;
            TypedEvents = typedEvents;
        }
    }

    class CommonFilterCriteria : IFilterCriteria
    {
        public IDictionary<CounterType, EventModel[]> Filter(EventModel[] evnts)
        {
            // All Enter and Leave events go to the single Common key, whatever their origin.
            var enter_all = evnts.Where((i) => (i.EventType == EventTypeModels.Leave || i.EventType == EventTypeModels.Enter)).ToArray();

            return new ConcurrentDictionary<CounterType, EventModel[]>()
            {
                [CounterType.Common] = enter_all,
            };
        }

        /// <summary>
        /// LeavingEvents are matched by id only, not by CounterType.
        /// </summary>
        public FilteredData FilterByIds(EventModel[] evnts, int[] ids)
        {
            return new FilteredData(evnts.LeavingFromIds(ids),this.Filter(evnts));
        }
    }

    class AiFilterCriteria : IFilterCriteria
    {
        public IDictionary<CounterType, EventModel[]> Filter(EventModel[] evnts)
        {
            // Events with an origin other than Pedestrian, Vehicle or Unknown fall under no key.
            var enter_all = evnts.Where((i) => (i.EventType == EventTypeModels.Leave || i.EventType == EventTypeModels.Enter)).ToArray();

            return new ConcurrentDictionary<CounterType, EventModel[]>()
            {
                [CounterType.AiPedestrian] = enter_all.Where(i => i.Origin == OriginsModels.Pedestrian).ToArray(),
                [CounterType.AiVehicle] = enter_all.Where(i => i.Origin == OriginsModels.Vehicle).ToArray(),
                [CounterType.Unknown] = enter_all.Where(i => i.Origin == OriginsModels.Unknown).ToArray(),
            };
        }

        public FilteredData FilterByIds(EventModel[] evnts, int[] ids)
        {
            return new FilteredData(evnts.LeavingFromIds(ids), this.Filter(evnts));
        }
    }

    class AiOverheadFilterCriteria : IFilterCriteria
    {
        public IDictionary<CounterType, EventModel[]> Filter(EventModel[] evnts)
        {
            // Like AiFilterCriteria but with no AiPedestrian key, so pedestrian events are dropped
            // and a counter of that type cannot use this filter.
            var enter_all = evnts.Where((i) => (i.EventType == EventTypeModels.Leave || i.EventType == EventTypeModels.Enter)).ToArray();

            return new ConcurrentDictionary<CounterType, EventModel[]>()
            {
                [CounterType.AiVehicle] = enter_all.Where(i => i.Origin == OriginsModels.Vehicle).ToArray(),
                [CounterType.Unknown] = enter_all.Where(i => i.Origin == OriginsModels.Unknown).ToArray(),
            };
        }

        public FilteredData FilterByIds(EventModel[] evnts, int[] ids)
        {
            return new FilteredData(evnts.LeavingFromIds(ids), this.Filter(evnts));
        }
    }

    class FaceCriteria : IFilterCriteria
    {
        public IDictionary<CounterType, EventModel[]> Filter(EventModel[] evnts)
        {
            // The Unknown key means Unknown origin, or Face origin with Unknown gender, since &&
            // binds tighter than ||.
            var enter_all = evnts.Where((i) => (i.EventType == EventTypeModels.Leave || i.EventType == EventTypeModels.Enter)).ToArray();

            return new ConcurrentDictionary<CounterType, EventModel[]>()
            {
                [CounterType.FaceFemale] = enter_all.Where(i => i.Origin == OriginsModels.Face && i.Gender== GenderModels.Female).ToArray(),
                [CounterType.FaceMale] = enter_all.Where(i => i.Origin == OriginsModels.Face && i.Gender == GenderModels.Male).ToArray(),
                [CounterType.Unknown] = enter_all.Where(i => i.Origin == OriginsModels.Unknown || i.Origin == OriginsModels.Face && i.Gender == GenderModels.Unknown).ToArray(),
            };
        }

        public FilteredData FilterByIds(EventModel[] evnts, int[] ids)
        {
            return new FilteredData(evnts.LeavingFromIds(ids), this.Filter(evnts));
        }
    }
}
