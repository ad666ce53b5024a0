/*
 * Turns tripwire crossing events into speed-violation events. SetModel builds two rules for each
 * speed wire in the model, one per crossing order, and the two share one counter. Generate offers
 * every incoming event to every rule. A rule remembers an object crossing its start wire. When the
 * same object number later crosses the rule's end wire, it divides the wire distance by the
 * elapsed seconds and returns an event if the result is above the limit. ObjectDissapear and
 * SceneReset drop remembered crossings so stale ones are not paired later. Until SetModel runs the
 * rule list is empty, and Generate yields no events.
 */
using Ixnotro.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using UtilsCommon;
using UtilsDisposables;
using Loggers;

namespace Player.Pipe.PlayerPipes.EventsProcessor
{
    internal class SpeedDetector : IDetector
    {
        public bool Ready { get; private set; }

        AnalyticsModel _analyticsModel;
        List<SpeedwireRule> _speedRulesMap = new List<SpeedwireRule>();

        public SpeedDetector()
        {
        }

        /// <summary>
        /// A null guid never belongs; otherwise true when any rule uses the guid as either of its
        /// two tripwires.
        /// </summary>
        public bool Belongs(Guid?guid)
        {
            if (!guid.HasValue) return false;

            return _speedRulesMap.Any(i => i.Belongs(guid.Value));
        }

        /// <summary>
        /// Forwarded to every rule so a remembered start crossing for this object number cannot be
        /// paired with a later crossing.
        /// </summary>
        public void ObjectDissapear(int num)
        {
            _speedRulesMap.ForEach(i => i.ObjectDissapear(num));
        }

        public void SceneReset()
        {
            _speedRulesMap.ForEach(i => i.SceneReset());
        }

        /// <summary>
        /// Each rule sees every event, so one event may feed both direction rules of a speed wire;
        /// rules return null for anything but a violation, and those nulls are filtered out.
        /// </summary>
        public EventModelsCollection Generate(EventModel[] evnts, EventDataInfo dataInf)
        {
            var candidates = _speedRulesMap
                .Select(rule => evnts.Select(ev =>
                    rule.Calculate(ev, dataInf), e => LoggerEx.Log(e)).Where(i => i != null).ToArray(), e => LoggerEx.Log(e))
                .SelectMany(i => i)
                .ToArray();

            var ev1 = candidates.Select(i => i.Evnt, e => LoggerEx.Log(e)).ToArray();
            // Recording and snapshot fields come from the data info stored with the first
            // violation, which is the one captured at its end crossing; with no violations the
            // current dataInf is used.
            EventDataInfo dataInfToUse = candidates.FirstOrDefault()?.DataInf ?? dataInf;
            // Counters always come from the current dataInf, even when the other fields come from
            // a violation's stored data info.
            return new EventModelsCollection(ev1, dataInf.Counters, dataInf.TypedCounters,
                dataInfToUse.RecordingStart,
                dataInfToUse.StorageSnapshotName,
                dataInfToUse.RecentSnapshotName,
                dataInfToUse.RecordingName,
                dataInfToUse.RecordingPath);
        }

        /// <summary>
        /// Replaces all rules. The returned array lists both tripwire guids of every rule, so each
        /// guid appears twice: one speed wire gives 2 rules and 4 guids.
        /// </summary>
        public Guid[] SetModel(AnalyticsModel model)
        {
            _analyticsModel = model;

            _speedRulesMap.Clear();
            _speedRulesMap.AddRange(
                 model.SpeedWires.Select(SpeedwireRule.CreateRules, e => LoggerEx.Log(e))
                .Where(it => it != null)
                .SelectMany(it => it)
                .ToArray());

            return _speedRulesMap.Select(i => new Guid[] { i.Rule.Descriptor.FirstTripWire.Guid, i.Rule.Descriptor.SecondTripWire.Guid }).SelectMany(i => i).ToArray();
        }

        //================================================================================================

        class SpeedwireRule
        {
            /// <summary>
            /// Keeps an event together with the data info that was current when the event was seen.
            /// </summary>
            public class CandidateInf
            {
                public CandidateInf(EventModel evnt, EventDataInfo dataInf)
                {
                    Evnt = evnt;
                    DataInf = dataInf;
                }

                public EventModel Evnt { get; }
                public EventDataInfo DataInf { get; }
            }

            /// <summary>
            /// Shared by the two direction rules of one speed wire, so SceneReset on either one
            /// resets it for both.
            /// </summary>
            private readonly SpeedCounter _counter;

            public SpeedWireModel Rule { get; }
            public TripWireModel FromTripWire { get; }
            public TripWireModel ToTripWire { get; }
            public ETripwireDirectionModel Direction { get; }

            /// <summary>
            /// Two rules with opposite start and end wires let a crossing in either order be timed.
            /// </summary>
            public static SpeedwireRule[] CreateRules(SpeedWireModel rule)
            {
                var counter = new SpeedCounter();

                var inf1 = new SpeedwireRule(rule, counter, ETripwireDirectionModel.FromLeft);
                var inf2 = new SpeedwireRule(rule, counter, ETripwireDirectionModel.FromRight);
                return new[] { inf1, inf2 };
            }

            /// <summary>
            /// Start crossings waiting for their end crossing; one object number can have several
            /// entries, and lookups take the earliest.
            /// </summary>
            List<CandidateInf> _candidates = new List<CandidateInf>();

            private SpeedwireRule(SpeedWireModel rule, SpeedCounter counter, ETripwireDirectionModel direction)
            {
                _counter = counter;
                Rule = rule;
                Direction = direction;
                // FromRight starts at FirstTripWire and ends at SecondTripWire; FromLeft uses the
                // reverse order.
                if (direction == ETripwireDirectionModel.FromRight)
                {
                    FromTripWire = rule.Descriptor.FirstTripWire;
                    ToTripWire = rule.Descriptor.SecondTripWire;
                }
                else
                {
                    FromTripWire = rule.Descriptor.SecondTripWire;
                    ToTripWire = rule.Descriptor.FirstTripWire;
                }
            }

            public bool Belongs(Guid twGuid)
            {
                return Rule.Descriptor.FirstTripWire.Guid == twGuid ||
                       Rule.Descriptor.SecondTripWire.Guid == twGuid;
            }

            /// <summary>
            /// Removes only the first pending entry for this object number.
            /// </summary>
            internal void ObjectDissapear(int num)
            {
                var c = _candidates.FirstOrDefault(i => i.Evnt.Object.Num == num);
                if (c != null)
                {
                    _candidates.Remove(c);
                }
            }

            internal void SceneReset()
            {
                _candidates.Clear();
                _counter.Reset();
            }

            /// <summary>
            /// Returns null for start crossings, for unrelated events, for end crossings with no
            /// stored start, and for speeds at or below the limit.
            /// </summary>
            internal CandidateInf Calculate(EventModel candidate, EventDataInfo dataInf)
            {
                if (candidate.Rule.Id == FromTripWire.Guid)
                {
                    _candidates.Add(new CandidateInf(candidate, dataInf));
                }
                else if (candidate.Rule.Id == ToTripWire.Guid)
                {
                    // Pairs the end crossing with the earliest stored start crossing of the same
                    // object number.
                    var c = _candidates.FirstOrDefault(i => i.Evnt.Object.Num == candidate.Object.Num);
                    if (c != null)
                    {
                        if (candidate.Rule.Id == ToTripWire.Guid)
                        {
                            var diff = candidate.EventTime - c.Evnt.EventTime;

                            // Duration makes the span positive. If both crossings share a time,
                            // seconds is 0 and the double division gives infinity for a positive
                            // distance.
                            double seconds = diff.Duration().TotalSeconds;
                            // Example: Distance 20 and 0.8 seconds give 25.
                            double kmh = Rule.Distance / seconds;

                            // Relabels the rule with the speed wire's guid, name and Speedwire
                            // type, and joins both wires' points, so the event refers to the whole
                            // speed wire.
                            var rule = candidate.Rule;
                            rule.Id = Rule.Guid;
                            rule.Name = Rule.Name;
                            rule.RuleType = RuleTypesModels.Speedwire;
                            rule.Points = Rule.Descriptor.FirstTripWire.Points
                                .Concat(Rule.Descriptor.SecondTripWire.Points)
                                .ToArray();

                            var c1 = new CandidateInf(candidate, dataInf);
                            // Only values strictly above Limit produce an event; the value is
                            // rounded to 2 decimals after the comparison.
                            if (kmh > Rule.Limit)
                            {
                                kmh = Math.Round(kmh, 2);
                                // The name joins the violation type, the current POSIX time and,
                                // after a space, the frame id of the start crossing.
                                var fullName = string.Format("{0}{1} {2}",
                                    EventTypeModels.SpeedViolation,
                                    DateTimeEx.GetPosix(DateTime.UtcNow),
                                    c.Evnt.EventFrameId);

                                // Apart from the name, all fields come from the end-crossing
                                // event, with the rounded speed placed between Gender and Age.
                                var evnt = new EventModel(fullName,
                                    c1.Evnt.EventFrameId,
                                    EventTypeModels.SpeedViolation,
                                    c1.Evnt.Origin,
                                    c1.Evnt.SubOrigin,
                                    c1.Evnt.Gender,
                                    kmh,
                                    c1.Evnt.Age,
                                    rule,
                                    c1.Evnt.Object,
                                    c1.Evnt.Object.Num,
                                    "Speed event",
                                    c1.Evnt.EventTime,
                                    c1.Evnt.EventTimestamp);

                                // The start entry is removed whether or not the limit is exceeded,
                                // so the next crossing starts a new measurement.
                                _candidates.Remove(c);
                                _counter.Add();

                                return new CandidateInf(evnt, (c1.DataInf));
                            }
                            else
                                _candidates.Remove(c);
                        }
                    }
                }

                return null;
            }

            /// <summary>
            /// Counts violations for one speed wire across both directions; Reset sets it back to
            /// 0.
            /// </summary>
            private class SpeedCounter
            {
                public int Counter { get; protected set; }
                public void Add() => Counter++;
                public void Reset() => Counter = 0;

            }
        }

        private class EventCandidate
        {
            public int ObjectNumber { get; }

            public DateTime EventTime { get; }

            public double TimeStamp { get; }

            public Guid RuleGuid { get; }

            public OriginsModels Origins { get; }
            public OriginsSubModels Suborigins { get; }
            public ObjectModel Object { get; }
            public EventTypeModels EventType { get; }
            public string FullName { get; }

            public EventCandidate(int c, DateTime evntTime, double timestamp, Guid ruleGuid, ObjectModel obj, OriginsModels origins, OriginsSubModels suborigins)
            {
                EventType = EventTypeModels.SpeedViolation;
                Origins = origins;
                Suborigins = suborigins;

                TimeStamp = timestamp;
                RuleGuid = ruleGuid;
                EventTime = evntTime;
                ObjectNumber = obj.Num;
                // The name combines "Speed", the current POSIX time, the object number and c.
                FullName = string.Format("Speed {0} {1} {2}",
                    DateTimeEx.GetPosix(DateTime.UtcNow),
                    ObjectNumber, c);

                Object = obj;
            }
        }
    }
}
