/*
 * Converts live histogram state into plain model objects that can be written as XML and read back
 * later. CreateBackup takes a HistogramsCollection, converts its counter histogram and its
 * live-time data separately, and joins the two under the collection's Id. Each dictionary in the
 * live data is first copied with ToDictionary and then flattened into a list of SKeyValue pairs,
 * because XmlSerializer cannot write Dictionary types. The parameterless constructors on the
 * models let the serializer create empty objects and fill their public properties on reading.
 * HistogramsCollectionModel is the top-level object that wraps the converted models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Ixnotro.Common.Models;
using Player.Pipe.PlayerPipes.EventsProcessor.Histograms.Countings;

namespace Player.Pipe.PlayerPipes.EventsProcessor.Histograms
{
    public class HistogramBackupManager
    {
        /// <summary>
        /// The collection's Id is carried over unchanged, so each model stays tied to the
        /// collection it was taken from.
        /// </summary>
        internal HistogramsModel CreateBackup(HistogramsCollection hist)
        {
            var counterM = CreateCounterModel(hist.Counter);
            var lifetimeM = CreateLivetimemodel(hist.Livetime);
            return new HistogramsModel(hist.Id, counterM, lifetimeM);
        }

        private CommonLiveTimeModel CreateLivetimemodel(CommonLiveTime livetime)
        {
            // Each entry keeps its CounterType key, and only the value is converted to a
            // LiveTimeDataModel.
            var liveTimesM = livetime.LiveTimes?.ToDictionary(
                kv => kv.Key, kv => ToLiveTimeDataModel(kv.Value));
            return new CommonLiveTimeModel(liveTimesM);
        }

        private LiveTimeDataModel ToLiveTimeDataModel(LiveTimeData dat)
        {
            // Both maps are copied into new dictionaries before they reach the model, so the model
            // does not hold references to the live collections.
            return new LiveTimeDataModel(dat.CounterType,
                dat.LivetimeHash.ToDictionary(i => i.Key, i => i.Value),
                dat.LivetimeCounter.ToDictionary(i => i.Key, i => i.Value));
        }

        private CounterHistogramModel CreateCounterModel(CounterHistogram counter)
        {
            // Converts entry by entry in the same way as the live-time map, keeping each
            // CounterType key and converting only the value.
            var countersM = counter.Counters?.ToDictionary(
                kv => kv.Key, kv => ToCounterDataModel(kv.Value));
            return new CounterHistogramModel(counter.RuleId, countersM);
        }

        private CounterDataModel ToCounterDataModel(CounterData dat)
        {
            // LastDuration is passed in as lasDuration, and the per-key Counters map is copied
            // into a new dictionary.
            return new CounterDataModel(dat.CounterType, dat.StartTime, dat.LastUpdate, dat.LastDuration, dat.Counter,
                dat.Counters.ToDictionary(i => i.Key, i => i.Value));
        }
    }

    /// <summary>
    /// This object is written to the backup file and holds the time the snapshot was made plus one
    /// HistogramsModel per collection.
    /// </summary>
    public class HistogramsCollectionModel
    {
        public DateTime CreationTime { get; set; }
        public HistogramsModel[] HistogramsModels { get; set; }
    }

    public class HistogramsModel
    {
        public Guid Id { get; set; }
        public CounterHistogramModel Counter { get; set; }
        public CommonLiveTimeModel Livetime { get; set; }

        public HistogramsModel() {}

        public HistogramsModel(Guid id, CounterHistogramModel counter, CommonLiveTimeModel livetime)
        {
            Id = id;
            Counter = counter;
            Livetime = livetime;
        }
    }

    /// <summary>
    /// This is a mutable pair with public setters, used instead of KeyValuePair because
    /// XmlSerializer does not write read-only properties.
    /// </summary>
    public class SKeyValue<K, V>
    {
        public K Key { get; set; }
        public V Value { get; set; }
    }

    public class CounterDataModel
    {
        public List<SKeyValue<int, double>> Counters { get; set; }
        public int Counter { get; set; }
        public double LasDuration { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime LastUpdate { get; set; }
        public CounterType CounterType { get; set; }

        public CounterDataModel(
            CounterType counterType, DateTime startTime, DateTime lastUpdate,
            double lasDuration, int counter, Dictionary<int, double> counters)
        {
            CounterType = counterType;
            StartTime = startTime;
            LastUpdate = lastUpdate;
            LasDuration = lasDuration;
            Counter = counter;
            // Flattens the dictionary into a list in its enumeration order, so an empty dictionary
            // gives an empty list.
            Counters = counters.Select(i => new SKeyValue<int, double>() { Key = i.Key, Value = i.Value }).ToList();
        }

        /// <summary>
        /// XmlSerializer needs this constructor to create the object before filling in its
        /// properties.
        /// </summary>
        public CounterDataModel() {}
    }

    public class CounterHistogramModel
    {
        public List<SKeyValue<CounterType, CounterDataModel>> Counters { get; set; }
        public Guid RuleId { get; set; }

        public CounterHistogramModel(Guid ruleId, Dictionary<CounterType, CounterDataModel> counters)
        {
            RuleId = ruleId;
            Counters = counters
                .Select(i => new SKeyValue<CounterType, CounterDataModel>() { Key = i.Key, Value = i.Value }).ToList();
        }

        /// <summary>
        /// This is the serializer's constructor, and it leaves Counters null until the list is read
        /// from XML.
        /// </summary>
        public CounterHistogramModel() {}
    }

    public class LiveTimeDataModel
    {
        public CounterType CounterType { get; set; }
        public List<SKeyValue<int, DateTime>> LivetimeHash { get; set; }
        public List<SKeyValue<int, int>> LivetimeCounter { get; set; }

        public LiveTimeDataModel(CounterType counterType, Dictionary<int, DateTime> livetimeHash,
            Dictionary<int, int> livetimeCounter)
        {
            CounterType = counterType;
            LivetimeHash = new List<SKeyValue<int, DateTime>>(0);
            LivetimeCounter = livetimeCounter.Select(i => new SKeyValue<int, int>() { Key = i.Key, Value = i.Value })
                .ToList();
        }

        public LiveTimeDataModel() {}
    }

    public class CommonLiveTimeModel
    {
        public List<SKeyValue<CounterType, LiveTimeDataModel>> LiveTimes { get; set; }

        public CommonLiveTimeModel(Dictionary<CounterType, LiveTimeDataModel> liveTimes)
        {
            // The live-time map is flattened into pairs the same way as the counter map so it can
            // be written to XML.
            LiveTimes = liveTimes
                .Select(i => new SKeyValue<CounterType, LiveTimeDataModel>() { Key = i.Key, Value = i.Value }).ToList();
        }

        public CommonLiveTimeModel() {}
    }
}
