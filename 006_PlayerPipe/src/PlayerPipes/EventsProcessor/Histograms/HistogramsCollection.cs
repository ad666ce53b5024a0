/*
 * Bundles the counter histogram and the live-time tracker for one rule GUID and keeps both in
 * step. Both are built by CounterFactory for a preset. Events and scene resets go to both.
 * GenModel returns a snapshot and then clears both, so each snapshot covers only the time since
 * the previous one.
 */
using System;
using System.Linq;
using Ixnotro.Common.Models;
using Loggers;
using Player.Pipe.PlayerPipes.EventsProcessor.Histograms.Countings;
using UtilsDisposables;

namespace Player.Pipe.PlayerPipes.EventsProcessor.Histograms
{
    class HistogramsCollection
    {
        private readonly Guid _id;

        private CounterHistogram _counter;
        private CommonLiveTime _livetime;

        public CounterHistogram Counter
        {
            get { return _counter; }
        }

        public CommonLiveTime Livetime
        {
            get { return _livetime; }
        }

        public Guid Id
        {
            get { return _id; }
        }

        /// <summary>
        /// SetPreset must run first, because the backup is loaded into the instances it creates.
        /// </summary>
        internal HistogramsCollection(Guid id, PresetTypes _currentPreset, HistogramsModel backupRule)
        {
            _id = id;
            SetPreset(_currentPreset);
            if (backupRule != null)
                UpdateFromBackup(backupRule);
        }

        private void UpdateFromBackup(HistogramsModel backupRule)
        {
            Loggers.LoggerEx.LogDebug1("Update from backup!");
            _counter.UpdateFromBackup(backupRule.Counter);
            _livetime.UpdateFromBackup(backupRule.Livetime);
        }

        public void SetPreset(PresetTypes preset)
        {
            // Replaces both objects, which discards their accumulated state.
            _counter = CounterFactory.Create(_id, preset);
            _livetime = CounterFactory.CreateLiveTime(preset);
        }

        private void Reset()
        {
            _counter?.Reset();
            _livetime?.Reset();
        }

        public void SceneReset()
        {
            _counter?.SceneReset();
            _livetime?.SceneReset();
        }

        internal HistogramModelData GenModel()
        {
            // Without a counter the result is null, and GetHistograms puts that null into its
            // array.
            if (_counter == null)
                return null;
            var res = _counter.GenModel();
            res = _livetime.GenModel(res);
            // Clearing here means each call begins a new reporting period.
            Reset();
            return res;
        }

        internal void Update(EventModel[] evnts)
        {
            _counter?.Update(evnts);
            _livetime?.Update(evnts);
        }

        internal TypedCounter[] GetCounters()
        {
            // Tags each key and count pair from the counter with this rule's GUID. Yields null
            // when there is no counter.
            return _counter?.GetCounters()
                .Select(i => new TypedCounter(_id, i.Key, i.Value), e =>
                {
                    e.Log();
                })
                .ToArray();
        }
    }
}
