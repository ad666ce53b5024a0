/*
 * Turns the raw analytics event stream into per-detector event batches for one channel. Each
 * preset change pushes a fresh generator into a one-item replay subject, and ObserveEvents
 * switches to that generator's Run stream, so only the latest generator feeds the output.
 * Analytics model updates reconfigure the speed detector, and the rules it returns are excluded
 * from the common detector and passed to the snapshot criteria. Each raw batch then goes through
 * reset and delete handling, detector generation, a histogram update and a final filter on the
 * supplied scheduler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ixnotro.Common.Models;
using Loggers;
using Player.Pipe.PlayerPipes.AnalyticsProcessors;
using Player.Pipe.PlayerPipes.EventsProcessor.Histograms;
using Player.Pipe.PlayerPipes.SnapshotProcessors;
using UtilsCommon;
using UtilsDisposables;
using VAnalytics.Types;

namespace Player.Pipe.PlayerPipes.EventsProcessor {
    internal class EventsEmitter: IDisposable {
        public IObservable<EventModelsCollection> ObserveEvents { get; }
        
        /// <summary>
        /// Replay of size one lets a subscriber to ObserveEvents that arrives after the preset was
        /// chosen still receive the current generator.
        /// </summary>
        private readonly ISubject<EventsGenerator>      _subjGen     = new ReplaySubject<EventsGenerator>(1);
        private readonly CompositeTrack                 _disposables = new CompositeTrack();
        private readonly List<IDetector>                _detectors   = new List<IDetector>();
        private HistogramManager                        _histMngr;
        private readonly IScheduler                     _ctx;

        public EventsEmitter(
            string                                  chanId,
            IScheduler                              ctx,
            HistogramManager                        hisMngr,
            ISnapshotCriteria                       snapCriteria,
            IObservable<EventModelsCollection>      observeEvents,
            IObservable<VAMetadata>                 obsMetadata,
            IObservable<PresetDescription>          obsActivePreset,
            IObservable<AnalyticsModel>             observeAnalyticsModel) {

            _ctx         = ctx;
            _histMngr    = hisMngr;

            var speedDetector = new SpeedDetector();
            var comDetector   = new CommonDetector();
            _detectors.Add(speedDetector);
            _detectors.Add(comDetector);

            observeAnalyticsModel
                .ObserveOn(_ctx)
                .Subscribe(model => {
                    // The rules returned by SetModel go to both the common detector's Exclude and
                    // the snapshot criteria, so all three are updated from the same model.
                    var removed1 = speedDetector.SetModel(model);
                    comDetector.Exclude(removed1);
                    snapCriteria.SetRules(removed1);
                }, e => LoggerEx.Log(e), _disposables);

            obsActivePreset
                .ObserveOn(_ctx)
                .Subscribe(i => {
                    if (i.PresetType == PresetTypes.FacePreset) {
                        LoggerEx.LogDebug1("Active preset type: Face");
                        _subjGen.OnNext(new FaceDetectorEventsGenerator(observeEvents, obsMetadata));

                    } else {
                        LoggerEx.LogDebug1("Active preset type: No face");
                        _subjGen.OnNext(new CommonEvents(observeEvents, obsMetadata));
                    }
                }, e => LoggerEx.Log(e), _disposables);

            // Switch drops the subscription to the previous generator's stream when a new one
            // arrives, so events from a replaced preset stop flowing.
            ObserveEvents = _subjGen
                .Select(i => i.Run(), e => LoggerEx.Log(e))
                .Switch()
                .ObserveOn(_ctx)
                .Select(evnt => {
                    var datInf = new EventDataInfo(evnt);
                    // Reset is handled before generation, so every detector gets SceneReset before
                    // Generate sees this batch.
                    if (evnt.Events.Any(i => i.EventType == EventTypeModels.Reset)) {
                        _detectors.ForEach(i => i.SceneReset(), e => LoggerEx.Log(e));
                    }

                    // Each Delete event's object number reaches ObjectDissapear on every detector
                    // before generation.
                    evnt.Events
                        .Where(i => i.EventType == EventTypeModels.Delete)
                        .ForEach(i => {
                            _detectors.ForEach(d => d.ObjectDissapear(i.Number.Value), e => LoggerEx.Log(e));
                        }, e => LoggerEx.Log(e));

                    // Each detector gets only the events whose rule id it Belongs to. Detectors
                    // with no matching events are skipped, and Generate results with null or empty
                    // Events are dropped. For example, if only the common detector matches two of
                    // five events, Generate is called once with those two.
                    var evObjects = _detectors
                        .Select(d => new{ detector = d, events = evnt.Events.Where(ev => d.Belongs(ev.Rule?.Id)).ToArray() }, e => LoggerEx.Log(e))
                        .Where(d => d.events.Length != 0)
                        .ToArray()
                        .Select(i => i.detector.Generate(i.events, datInf), e => LoggerEx.Log(e))
                        .Where(i => i.Events != null && i.Events.Length != 0)
                        .ToArray()
                        .Select(i => i.Events)
                        .SelectMany(i => i);

                    // Only the event list is replaced; the counters and the recording and snapshot
                    // fields are copied from the raw batch.
                    return new EventModelsCollection(evObjects.ToArray(),
                        evnt.Counters,
                        evnt.TypedCounters,
                        evnt.RecordingStart,
                        evnt.StorageSnapshotName,
                        evnt.RecentSnapshotName,
                        evnt.RecordingName,
                        evnt.RecordingPath);
                }, e => LoggerEx.Log(e))
                .Select(_histMngr.UpdateHistogram, e => LoggerEx.Log(e))
                .Select(FilterCriteria)
                .Where(i => i != null);
        }

        /// <summary>
        /// Drops Recording, RecordingFaceCriteriaMeet and Delete events after the histogram has
        /// seen them. It returns null when nothing is left, and the trailing Where then removes the
        /// batch. For example, a batch with one Delete and one Recording event yields null and is
        /// not emitted.
        /// </summary>
        EventModelsCollection FilterCriteria(EventModelsCollection ev) {
            if ((ev?.Events?.Length ?? 0) == 0) {
                return null;
            }

            var evObjects = ev.Events
                .Where(i => i.EventType != EventTypeModels.Recording)
                .Where(i => i.EventType != EventTypeModels.RecordingFaceCriteriaMeet)
                .Where(i => i.EventType != EventTypeModels.Delete)
                .ToArray();

            if (evObjects.Length == 0) {
                return null;
            }

            var cc = ev.Counters;
            var cv = ev.TypedCounters;
            return new EventModelsCollection(
                evObjects,
                cc,
                cv,
                ev.RecordingStart,
                ev.StorageSnapshotName,
                ev.RecentSnapshotName,
                ev.RecordingName,
                ev.RecordingPath);
        }

        /// <summary>
        /// Releases what was collected in _disposables, which holds the analytics model and preset
        /// subscriptions.
        /// </summary>
        public void Dispose() {
            _disposables.Dispose();
        }
    }
}
