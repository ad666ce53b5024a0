/*
 * Accumulates an occupancy histogram for one CounterType: for each number of objects present at
 * once, how many milliseconds were spent at that number. Update charges the time since the
 * previous charge to the current count and then moves the count by each Enter or Leave event.
 * GenModel charges the pending time and exports the buckets in seconds. Reset, ResetScene and
 * UpdateFromBackup restart or restore this state.
 */
using Ixnotro.Common.Models;
using UtilsCommon;
using Loggers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Player.Pipe.PlayerPipes.EventsProcessor.Histograms.Countings
{
    class CounterData
    {
        /// <summary>
        /// Keys are object counts and values are accumulated milliseconds. Reset seeds keys 0 to
        /// 359, and a count above 359 adds its own key through the indexer.
        /// </summary>
        private Dictionary<int, double> _counters = new Dictionary<int, double>();
        private int _counter;
        private double _lastDuration;
        private DateTime _startTime;
        private DateTime _lastUpdate;

        private readonly IFilterCriteria _ifilter;

        public Dictionary<int, double> Counters => _counters;
        public int Counter => _counter;
        public double LastDuration => _lastDuration;
        public DateTime StartTime => _startTime;
        public DateTime LastUpdate => _lastUpdate;


        public CounterType CounterType { get; }

        public CounterData(CounterType ctype, IFilterCriteria ifilter)
        {
            CounterType = ctype;
            _ifilter = ifilter;

            Reset();
        }

        internal void UpdateFromBackup(CounterDataModel data)
        {
            _counter=data.Counter;
            _lastDuration = data.LasDuration;
            _lastUpdate =data.LastUpdate;
            _startTime = data.StartTime;
            _counters = data.Counters.ToDictionary((i) => i.Key, (i) => i.Value);
        }

        public void Reset()
        {
            _startTime = DateTime.UtcNow;
            _counters.Clear();
            double[] buckets=new double[360];
            _counters.AddRange(buckets.Select((v,i)=>new KeyValuePair<int,double>(i,0)));
            _lastUpdate = _startTime;
            _lastDuration = 0;
        }

        private void ResetLight() { }

        public void ResetScene()
        {
            // Zeroes the live count but keeps the accumulated buckets and the last update time.
            _counter = 0;
            ResetLight();
        }

        public void Update(EventModel[] events)
        {
            // Throws if the filter gives no entry for this CounterType. Time is charged only when
            // relevant events arrive, so the span before them is booked to the count that held
            // until now.
            var filtered = _ifilter.Filter(events)[CounterType];
            if (filtered.Length==0)
            {
                return;
            }

            int opCount = _counter;
            
            var now = DateTime.UtcNow;
            double duration = (now - _lastUpdate).TotalMilliseconds;
                        
            double value = _counters.Get(opCount);
            _counters[opCount] = value + duration;

            
            _lastUpdate = now;

            filtered.ForEach(i =>
            {
                _counter = i.EventType == EventTypeModels.Leave ? _counter - 1 : _counter + 1;                
            }, e => { e.Log(); });

            // Leaves beyond the count would push it below zero, e.g. a count of 1 with two Leave
            // events gives -1, which is clamped to 0.
            _counter = Math.Max(0, _counter);
        }

        internal TypedHistogramModel GenModel()
        {
            var now = DateTime.UtcNow;
            double duration = (now - _lastUpdate).TotalMilliseconds;
            var value = _counters.Get(_counter);
            _counters[_counter] = value + duration;
            _lastUpdate = now;
            // Milliseconds become seconds rounded to one place, and trailing zero buckets are
            // dropped, so buckets 12000, 2500, 0, ... export as [12, 2.5].
            var counterHist = _counters.Select((i) => Math.Round(i.Value/1000, 1)).Reverse().SkipWhile((i) => i == 0).Reverse().ToArray();

            var counterModel = new TypedHistogramModel()
            {
                ObjectType = (int)(CounterType),
                CounterHist = counterHist,
                LifetimeHist = new int[] { }
            };
            
            return counterModel;
        }
    }
}
