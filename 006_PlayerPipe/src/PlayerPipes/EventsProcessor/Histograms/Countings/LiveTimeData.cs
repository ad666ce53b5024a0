/*
 * Builds a lifetime histogram for one CounterType: how many objects stayed 0-9 s, 10-19 s and so
 * on. Update records the entry time of each new object Number. When that Number later leaves,
 * Update removes it and increments the bucket for the length of its stay. GenModel exports the
 * bucket counts with trailing zeros trimmed.
 */
using Ixnotro.Common.Models;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UtilsCommon;
using UtilsDisposables;
using System;
using System.Linq;
using Loggers;

namespace Player.Pipe.PlayerPipes.EventsProcessor.Histograms.Countings
{
    class LiveTimeData
    {
        private readonly IFilterCriteria _ifilter;
        /// <summary>
        /// Entry time for each tracked object Number; only Enter events of this CounterType add to
        /// it.
        /// </summary>
        private Dictionary<int, DateTime> _livetimeHash;
        private Dictionary<int, int> _livetimeCounter;

        public CounterType CounterType { get; }
        public Dictionary<int, DateTime> LivetimeHash => _livetimeHash;
        public Dictionary<int, int> LivetimeCounter => _livetimeCounter;

        public LiveTimeData(CounterType ctype, IFilterCriteria ifilter)
        {
            _ifilter = ifilter;
            this.CounterType = ctype;
            _livetimeHash = new Dictionary<int, DateTime>();
            Reset();
        }

        internal void UpdateFromBackup(LiveTimeDataModel data)
        {
            _livetimeHash = new Dictionary<int, DateTime>();
            // Only the histogram is restored. Tracking starts empty, so objects already present at
            // restore time are never timed.
            _livetimeCounter = data.LivetimeCounter.ToDictionary((i) => i.Key, (i) => i.Value);
        }

        public void Reset()
        {
            _livetimeHash.Clear();
            _livetimeCounter = Enumerable.Range(0, 360).Select((c) => c).ToDictionary(i => i, _ => 0);
        }

        private void ResetLight() { _livetimeHash.Clear(); }

        public virtual void ResetScene() { ResetLight(); }

        public void Update(EventModel[] events)
        {
            // The snapshot is taken before this batch, so an object that enters and leaves in the
            // same batch is not timed, and an Enter for a Number already tracked keeps its first
            // time.
            int[] ids = _livetimeHash.Keys.ToArray();
            var filteredData = _ifilter.FilterByIds(events,ids);

            if (filteredData.TypedEvents.Count==0 && filteredData.LeavingEvents.Length==0)
            {
                return;
            }

            EventModel[] filtered = filteredData.TypedEvents[CounterType];

            var now = DateTime.UtcNow;
                        
            _livetimeHash.AddRange(
                    filtered.
                    Where(i => i.EventType == EventTypeModels.Enter).
                    Select(i => new KeyValuePair<int, DateTime>(i.Number.GetValueOrDefault(-1), now))
                    .Where(i=>i.Key!=-1 && ids.All(k=>k!=i.Key), e=>{ e.Log(); })
                    );
            
            filteredData.LeavingEvents.ForEach(i=> { 
            if(_livetimeHash.ContainsKey(i.Number.GetValueOrDefault(-1)))
                {
                    var dt = _livetimeHash[i.Number.GetValueOrDefault(-1)];
                    var diff = now - dt;
                    _livetimeHash.Remove(i.Number.GetValueOrDefault(-1));

                    // The cast truncates the seconds before the integer division, e.g. a 37.8 s
                    // stay gives 37 / 10 = bucket 3. Stays of 3600 s or more add keys past 359.
                    var index=(int)diff.TotalSeconds/10;
                    _livetimeCounter[index] = _livetimeCounter.Get(index) + 1;
                }
            },e => { e.Log(); });
        }

        internal int[] GenModel()
        {
            var now = DateTime.UtcNow;
            return _livetimeCounter.Values.Reverse().SkipWhile(i => i == 0).Reverse().ToArray();
        }
    }

}
