using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Loggers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using static Ffmpeg.PlayflowDll;
using static System.Runtime.InteropServices.Marshal;
using System.Reactive.Linq;
using System.IO;
using Player.Interfaces;
using Player.Playback;
using System.Reactive.Subjects;
using UtilsCommon;
using UtilsDisposables;

namespace Player.Pipe.PlayerPipes.RecorderProcessors
{
    /// <summary>
    /// Decides which end event lets an event recording stop, based on the event that started it.
    /// </summary>
    internal abstract class StopCriteria
    {
        protected readonly EventTypeModels _eventType;
        protected readonly Guid _ruleId = Guid.Empty;

        public static StopCriteria CreateCriteria(EventModel[] ev)
        {
            // Types are ordered by their numeric enum value, so the lowest-valued type that has a
            // criterion wins. Null or empty input, or no supported type, gives null.
            return (ev ?? new EventModel[0])
                .OrderBy(e => (int)e.EventType)
                .Select(StopCriteria.Create)
                .FirstOrDefault(it => it != null);
        }

        private static StopCriteria Create(EventModel model)
        {
            // A missing rule maps to Guid.Empty, and a missing object maps to -1. MeetConditions
            // uses the same defaults, so events without a rule or object can still match each
            // other.
            if (model.EventType == EventTypeModels.MotionInRegion)
                return new MotionInRegionCriteria((model.Rule?.Id).GetValueOrDefault(Guid.Empty));

            if (model.EventType == EventTypeModels.CrowdingInRegion)
                return new CrowdCriteria((model.Rule?.Id).GetValueOrDefault(Guid.Empty));

            if (model.EventType == EventTypeModels.TotalBorderedByre)
                return new ObjectCriteria((model.Rule?.Id).GetValueOrDefault(Guid.Empty), (model.Object?.Num).GetValueOrDefault(-1));

            if (model.EventType == EventTypeModels.InterectionWithBorder)
                return new LoiteringCriteria((model.Rule?.Id).GetValueOrDefault(Guid.Empty), (model.Object?.Num).GetValueOrDefault(-1));

            return null;
        }

        protected StopCriteria(EventTypeModels eventType, Guid ruleId)
        {
            _eventType = eventType;
            _ruleId = ruleId;
        }

        /// <summary>
        /// Matches when any event has the end type and the same rule id. Null input never matches.
        /// </summary>
        public virtual bool MeetConditions(EventModel[] ev)
        {
            return (ev ?? new EventModel[0])
                .Any(it => it.EventType == _eventType &&
                           (it.Rule?.Id).GetValueOrDefault(Guid.Empty) == _ruleId);
        }
    }

    internal class MotionInRegionCriteria : StopCriteria
    {
        public MotionInRegionCriteria(Guid ruleId)
            : base(EventTypeModels.MotionInRegionEventEnd, ruleId)
        {
        }
    }

    internal class CrowdCriteria : StopCriteria
    {
        public CrowdCriteria(Guid ruleId)
            : base(EventTypeModels.CrowdingInRegionEventEnd, ruleId)
        {
        }
    }

    internal class ObjectCriteria : StopCriteria
    {
        private readonly int _objectId;

        public ObjectCriteria(Guid ruleId, int objectId)
            : base(EventTypeModels.TotalBorderedByreEnd, ruleId)
        {
            _objectId = objectId;
        }

        /// <summary>
        /// Matches on end type and object number only. The rule id is not compared, so an end event
        /// for the same object under a different rule also stops the recording.
        /// </summary>
        public override bool MeetConditions(EventModel[] ev)
        {
            return (ev ?? new EventModel[0])
                .Any(it => it.EventType == _eventType &&
                           (it.Object?.Num).GetValueOrDefault(-1) == _objectId);

        }
    }

    internal class LoiteringCriteria : StopCriteria
    {
        private readonly int _objectId;

        /// <summary>
        /// This criterion waits for TotalBorderedByreEnd, not an end type tied to
        /// InterectionWithBorder, and matches by object number like ObjectCriteria.
        /// </summary>
        public LoiteringCriteria(Guid ruleId, int objectId)
            : base(EventTypeModels.TotalBorderedByreEnd, ruleId)
        {
            _objectId = objectId;
        }

        public override bool MeetConditions(EventModel[] ev)
        {
            return (ev ?? new EventModel[0])
                .Any(it => it.EventType == _eventType &&
                           (it.Object?.Num).GetValueOrDefault(-1) == _objectId);
        }
    }

    public class RecordingHost : IRecordingHost
    {
        /// <summary>
        /// ReplaySubject(1) keeps only the latest state source, and Switch drops the previous
        /// source when a new one is added. Late subscribers get the current source at once.
        /// </summary>
        private readonly ISubject<IObservable<RecordingStatusModel>>
                        _subjRecordingState = new ReplaySubject<IObservable<RecordingStatusModel>>(1);

        public IObservable<RecordingStatusModel> ObserveRecordingState =>
            _subjRecordingState.Switch();

        internal void AddStateSource(IObservable<RecordingStatusModel> observeRecordingState)
        {
            _subjRecordingState.OnNext(observeRecordingState);
        }
    }

    /// <summary>
    /// Used when recording is off: it forwards every event array unchanged as a collection and
    /// never reports a recording state, a new recording or a finished recording.
    /// </summary>
    internal class NoRecordingProcessor : IRecordingProcessor
    {
        public IObservable<EventModelsCollection> ObserveRecordedEvents => _subjRecordedEvents;

        readonly Subject<EventModelsCollection> _subjRecordedEvents = new Subject<EventModelsCollection>();

        public IObservable<RecordingStatusModel> ObserveRecordingState => Observable.Empty<RecordingStatusModel>();

        public IObservable<String> ObserveNewRecording => Observable.Empty<string>();

        public IObservable<String> ObserveRecordingDone => Observable.Empty<string>();

        readonly CompositeTrack _disposables = new CompositeTrack();

        private string id;
        private IScheduler _playbackCtx;
        private IObservable<PlayFlowData> _playFlowDll;

        public NoRecordingProcessor(string id, IScheduler playbackCtx, IObservable<EventModel[]> obsEventsCollection, IObservable<PlayFlowData> playFlowDll)
        {
            this.id = id;
            this._playbackCtx = playbackCtx;
            this._playFlowDll = playFlowDll;

            obsEventsCollection
                .Subscribe(it =>
                    {
                        // EventModelsCollection.Default is the base for each message, with only
                        // Events replaced.
                        var msg = EventModelsCollection.Default;
                        msg.Events = it;
                        _subjRecordedEvents.OnNext(msg);
                    }
                    ,
                    e => LoggerEx.Log(e),
                    _disposables);


        }

        public bool NewFrame(IntPtr frame, Action<Exception> onErr)
        {
            // Always returns true so the frame pipeline carries on without recording.
            return true;
        }

        /// <summary>
        /// Drops TotalBorderedByre events and their end events, and maps DateTime.MinValue times to
        /// CDateTime.DateTime.Min. Counters and names are copied across unchanged.
        /// </summary>
        EventModelsCollection CorrectEvents(EventModelsCollection model)
        {
            var counters = model.Counters.ToArray();
            var typedCounters = model.TypedCounters.ToArray();
            var snapshotName = model.RecentSnapshotName;
            var storageSnapshotName = model.StorageSnapshotName;
            var recordingName = model.RecordingName;
            var recordingPath = model.RecordingPath;
            var recordingStart = model.RecordingStart == DateTime.MinValue ? CDateTime.DateTime.Min : model.RecordingStart;

            var events = model.Events
                .Where(i => !(i.EventType == EventTypeModels.TotalBorderedByre || i.EventType == EventTypeModels.TotalBorderedByreEnd))
                .Select(e => new EventModel(e.EventName,
                    e.EventFrameId, e.EventType, 
                    e.Origin, e.SubOrigin, 
                    e.Gender, e.Speed, e.Age, 
                    e.Rule, e.Object, 
                    e.Number.GetValueOrDefault(-1), //because in common Event.cs is nullable
                    e.Description,
                    e.EventTime == DateTime.MinValue ? CDateTime.DateTime.Min : e.EventTime, e.EventTimestamp))
                .ToArray();

            return new EventModelsCollection(events, counters, typedCounters, recordingStart,
                                                storageSnapshotName, snapshotName, recordingName, recordingPath);
        }

        public void NewFrame(IntPtr frame)
        {
        }

        public void Dispose()
        {
            _disposables.Dispose(e => LoggerEx.Log(e));
        }
    }
}
