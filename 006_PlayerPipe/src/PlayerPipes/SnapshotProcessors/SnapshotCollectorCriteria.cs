/*
 * Decides whether an event goes to recent events. An event matches when its type is in the latest
 * recent-types list, or when that list contains SetEvent and the event's rule id is among the
 * rules passed to SetRules. Both inputs must have emitted once before CombineLatest applies
 * anything on the scheduler; until then both arrays are empty and nothing matches.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Xml.Serialization;
using Ixnotro.Common.Models;
using Loggers;
using UtilsDisposables;

namespace Player.Pipe.PlayerPipes.SnapshotProcessors
{
    internal class SnapshotCollectorCriteria : ISnapshotCriteria, IDisposable
    {
        private IScheduler _ctx;
        private IObservable<Guid[]> observeToInclude => _subjRules;
        private CompositeTrack _disposables = new CompositeTrack();
        private Guid[] _rules = new Guid[0];
        private EventTypeModels[] _types = new EventTypeModels[0];
        private ISubject<Guid[]> _subjRules = new ReplaySubject<Guid[]>(1);

        public SnapshotCollectorCriteria(IScheduler ctx, IObservable<EventTypeModels[]> ObsRecentTypes)
        {
            _ctx = ctx;
            observeToInclude
                .CombineLatest(ObsRecentTypes, (rules, types) => new {rules, types})
                .ObserveOn(ctx)
                .Subscribe(i =>
                    {
                        _types = i.types;
                        // Rules count only while SetEvent is a recent type; otherwise they are
                        // cleared, and events can then match by type alone.
                        if (_types.Any(it => it == EventTypeModels.SetEvent))
                            _rules = i.rules;
                        else
                            _rules = new Guid[0];
                    },
                    e => e.Log(), _disposables);
        }

        public void SetRules(Guid[] guids)
        {
            _subjRules.OnNext(guids);
        }

        public bool CollectForRecent(EventModel evnt)
        {
            if (_types.Any(t => t == evnt.EventType))
                return true;
            // An event without a rule yields a null id, which equals no rule.
            if (_rules.Any(r => r == evnt.Rule?.Id))
                return true;
            return false;
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
