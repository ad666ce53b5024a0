/*
 * Keeps one HistogramsCollection per analytics rule GUID and turns incoming event batches into
 * per-rule counters. Rule sets and presets arrive as observables and are applied on the given
 * scheduler; UpdateHistogram is called directly, so it runs on the caller's thread. A backup model
 * restores earlier counts, but only if it was created in the current UTC hour. An hourly timer,
 * aligned to the top of the hour, publishes snapshots through ObserveHistogram and raises a reset
 * request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using Ixnotro.Common.Models;
using Loggers;
using Player.Pipe.PlayerPipes.AnalyticsProcessors;
using UtilsCommon;
using UtilsDisposables;

namespace Player.Pipe.PlayerPipes.EventsProcessor.Histograms
{
    class HistogramManager : IDisposable
    {
        /// <summary>
        /// Fires whenever GetHistograms is called with enabled true, even when no histograms exist.
        /// </summary>
        private readonly ISubject<Unit> _subjResetHistograms = new Subject<Unit>();

        public IObservable<Unit> ObserveRequestResetHistograms
        {
            get { return _subjResetHistograms; }
        }

        private readonly CompositeTrack _disposables = new CompositeTrack();

        private readonly Subject<HistogramModelData[]> _subjHistogram =
            new Subject<HistogramModelData[]>();

        private bool _analyticsEnabled;

        private readonly IScheduler _syncCtx;

        public IObservable<HistogramModelData[]> ObserveHistogram
        {
            get { return _subjHistogram; }
        }

        /// <summary>
        /// Keyed by rule GUID. UpdateRules adds and removes entries, ProcessEvents and the timer
        /// read them.
        /// </summary>
        private Dictionary<Guid, HistogramsCollection> _histograms = new Dictionary<Guid, HistogramsCollection>();
        private PresetTypes _currentPreset;

        public Dictionary<Guid, HistogramsCollection> Histograms
        {
            get { return _histograms; }
        }

        private HistogramsCollectionModel _backupModels;
        /// <summary>
        /// A ReplaySubject of one, so a late subscriber still sees completion. It fires when a
        /// stale backup is skipped and once for each backup entry AddHistogram uses. A null backup
        /// never fires it.
        /// </summary>
        private ISubject<Unit> _subjBackupDone = new ReplaySubject<Unit> (1);
        public IObservable<Unit> ObserveBackupDone
        {
            get { return _subjBackupDone; }
        }

        public HistogramManager(IScheduler ctx, IObservable<AnalyticsModel> observeAnalyticsModel,
            IObservable<PresetDescription> observePreset, HistogramsCollectionModel models)
        {
            _syncCtx = ctx;
            if (models != null)
            {
                var tmstmp = DateTime.UtcNow;
                // Compares calendar fields, not elapsed time. A backup from 10:59 restored at
                // 11:01 is rejected, while one from 10:00 restored at 10:59 is kept.
                if (models.CreationTime.Year == tmstmp.Year &&
                    models.CreationTime.Month == tmstmp.Month &&
                    models.CreationTime.Day == tmstmp.Day &&
                    models.CreationTime.Hour == tmstmp.Hour)
                {
                    LoggerEx.Log($"SET RESTORATION MODEL  backup == null ? {models == null}");
                    _backupModels = models;
                }
                else
                {
                    _subjBackupDone.OnNext(Unit.Default);
                    LoggerEx.Log("SET RESTORATION MODEL  older than one hour. skip");
                }
            }
            observePreset.ObserveOnSafe(_syncCtx).Subscribe(UpdatePreset, e => e.Log(), _disposables);
            observeAnalyticsModel.ObserveOnSafe(_syncCtx).Subscribe(UpdateRules, e => e.Log(), _disposables);
            // Subscribed here, so the hourly timer starts counting from construction.
            RunStatistics().Subscribe(((i => _subjHistogram.OnNext(i))), e=>e.Log(), _disposables);
        }

        public EventModelsCollection UpdateHistogram(EventModelsCollection ev)
        {
            return ProcessEvents(ev);
        }

        public HistogramModelData[] GetHistograms(bool enabled)
        {
            if (!enabled)
                return new HistogramModelData[0];
            var res = _histograms.Select(i => 
                i.Value.GenModel()).ToArray();
            _subjResetHistograms.OnNext(Unit.Default);
            return res;
        }

        private IObservable<HistogramModelData[]> RunStatistics()
        {
            var tmstmp = DateTime.UtcNow;
            var seconds = tmstmp.Second;
            // Example: at 10:45:20 this gives (60-45)*60-20 = 880 seconds, so the first tick lands
            // at 11:00:00.
            var secondsToNextHour = (60 - tmstmp.Minute)*60 - seconds;
            return Observable.Timer(TimeSpan.FromSeconds(secondsToNextHour), TimeSpan.FromMinutes(60))
                .ObserveOnSafe(_syncCtx)
                .Select(i => GetHistograms(_analyticsEnabled), e => Logger.Log(e))
                .Where(it => it != null && it.Length > 0);
        }

        private void UpdatePreset(PresetDescription preset)
        {
            LoggerEx.LogDebug1($"UPDATE PRESET");
            _currentPreset = preset.PresetType;
            // SetPreset builds new counters, so a preset change throws away the counts gathered so
            // far.
            _histograms.ForEach(h => h.Value.SetPreset(preset.PresetType), e => e.Log());
        }

        private void UpdateRules(AnalyticsModel model)
        {
            LoggerEx.Log($"{Environment.NewLine}UPDATE RULES{Environment.NewLine}" +
                       $"{string.Join(Environment.NewLine, _backupModels?.HistogramsModels.Select(i => $"Rule ID: {i.Id}") ?? new[]{"NONE"})}");

            if (model.Enabled)
            {
                // Entries whose GUID is no longer among the rule regions are removed. New GUIDs
                // are created through AddHistogram. Entries that already exist keep their counts.
                var updated = _histograms.UpdateJoin(model.RuleRegions?.Select(i => i.Guid), i => i.Key, i => i);
                updated.ToRemove.Select(i => i.Key).ForEach(i => 
                    _histograms.Remove(i), e => e.Log());
                updated.ToAdd.ForEach(AddHistogram, e => e.Log());

            }
            else
                _histograms.Clear();
            // Set after the dictionary is rebuilt. The timer reads it to decide whether to produce
            // a snapshot.
            _analyticsEnabled = model.Enabled;
        }

        private EventModelsCollection ProcessEvents(EventModelsCollection evColl)
        {
            
            // Scene resets run before this batch's events are applied, so events in the same batch
            // count after the reset.
            if(evColl.Events.Any(e=>e.EventType == EventTypeModels.EtInternalSceneReset))
            {
                LoggerEx.LogDebug1("----->SCENE RESET!!!!!!!!!!!!!!");
                _histograms.ForEach(h =>
                {
                    LoggerEx.LogDebug1(h.Value, "SCENE RESET!!!!!!!!!!!!!!");
                    h.Value.SceneReset();
                }, e => e.Log());
            }
            // Events without a rule are grouped under Guid.Empty. The inner join drops every group
            // that has no matching histogram.
            evColl.Events.GroupBy(i => i.Rule?.Id ?? Guid.Empty)
                .Join(_histograms,
                    i => i.Key,
                    i => i.Key,
                    (evg, hist) => new {hist = hist.Value, evnts = evg.ToArray()})
                .ForEach(i => i.hist.Update(i.evnts), e => e.Log());

            // Collected from every histogram, not only those that received events in this batch.
            var counters = _histograms.Select(i => i.Value.GetCounters())
                .SelectMany(i=>i)
                .ToArray();

            // Counters whose type is Common go out as plain counters. All others go out as typed
            // counters.
            evColl.Counters = counters
                .Where(i => i.CounterType == CounterType.Common)
                .Select(i => new CommonCounter(i.RuleId, i.Count))
                .ToArray();
            // Overwrites whatever counters the incoming collection already held.
            evColl.TypedCounters = counters
                .Where(i => i.CounterType != CounterType.Common)
                .Select(i => new TypedCounter(i.RuleId, i.CounterType, i.Count), e => e.Log())
                .ToArray();

            return evColl;
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }

        /// <summary>
        /// A matching backup entry is removed once it is used, so it seeds only one collection. The
        /// dictionary slot is overwritten if it already exists.
        /// </summary>
        private void AddHistogram(Guid i)
        {
            var hModel = _backupModels?.HistogramsModels.FirstOrDefault(it => it.Id == i);
            LoggerEx.Log($"UPDATE RULES backup == null { hModel == null} id: {i}");
            var hc = new HistogramsCollection(i, _currentPreset, hModel);
            if (hModel != null)
            {
                _backupModels.HistogramsModels = _backupModels.HistogramsModels.Where(it => it.Id != i)
                    .ToArray();
                LoggerEx.Log($"UPDATE RULES backup done send event to remove backup");
                _subjBackupDone.OnNext(Unit.Default);
            }
            _histograms[i] = hc;
        }
    }
}
