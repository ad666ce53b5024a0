/*
 * Turns incoming event collections into delayed, object-aware events. Run puts every input on one
 * EventLoopScheduler, so the candidate list and ObjHolder are only touched from that one thread
 * and need no locks. Each non-empty event collection waits as a candidate. A 500 ms timer emits
 * the candidates that are older than the timeout, building each one with ObjHolder. Metadata keeps
 * ObjHolder's objects current, and subclasses choose the object type through ObjectCandidateCtor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using VAnalytics.Config;
using VAnalytics.Types;

namespace Player.Pipe.PlayerPipes.EventsProcessor
{
    // По мотивам AnalyticEventsGenerated. Откинуты события первого порядка и добавлены события второго порядка.
    internal abstract class AiProfileEventsGenerator : EventsGenerator
    {
        protected abstract ObjectCandidate ObjectCandidateCtor(int num);
        /// <summary>
        /// Candidate age limit in seconds. It is read once when Run starts, so subclasses must set
        /// it before then.
        /// </summary>
        protected int _timeout = 1;

        public AiProfileEventsGenerator(IObservable<EventModelsCollection> observeEvents, IObservable<VAMetadata> obsMetadata) : base(observeEvents, obsMetadata)
        {
        }

        public override IObservable<EventModelsCollection> Run()
        {
            var comp = new CompositeTrack();
            // This one scheduler serializes the timer, the event subscription and the metadata
            // subscription.
            var ctx = new EventLoopScheduler();
            var subjEvents = new Subject<EventModelsCollection>();
            var candidates = new List<EventCandidate>();
            var timeout = TimeSpan.FromSeconds(_timeout);

            Observable
                .Interval(TimeSpan.FromMilliseconds(500))
                .ObserveOnSafe(ctx)
                .Subscribe(c =>
                {
                    var cur = DateTime.UtcNow;
                    // Duration() makes the age positive, so clock skew still counts. With _timeout
                    // 1, a candidate waits between 1 and about 1.5 seconds before it is emitted.
                    candidates
                        .Where(ci => (cur - ci.CreateTime).Duration() > timeout, e => e.Log())
                        .ToArray() // To enable deletion
                        .ForEach(ci =>
                        {
                            candidates.Remove(ci);
                            subjEvents.OnNext(ci.GetEvent(ObjHolder));
                        }, e => e.Log());
                    
                    // The tick counter starts at 0, so the oldest objects are dropped on the first
                    // tick and then every 100 ticks, about every 50 seconds.
                    if (c % 100L == 0L)
                    {
                        ObjHolder.RemoveOldest();
                    }
                }, e => e.Log(), comp);
            
            _observeEvents
                .ObserveOnSafe(ctx)
                .Where(i => i.Events.Length != 0)
                .Subscribe(i =>
                {
                    candidates.Add(new EventCandidate(i));
                }, e => e.Log(), comp);
            
            _obsMetadata
                    .ObserveOnSafe(ctx)
                    .Subscribe(i =>
                    {
                        i.VaObjects.ForEach(o =>
                        {
                            ObjHolder.UpdateObject(o, ObjectCandidateCtor);
                        }, e => e.Log());
                    }, e => e.Log(), comp);

            // The Subject replays nothing, so anything emitted before a subscriber arrives is
            // lost. When the output ends, the timer and both input subscriptions are disposed.
            return subjEvents
                .FinallySafe(comp.Dispose, e => e.Log());
        }
    }
}
