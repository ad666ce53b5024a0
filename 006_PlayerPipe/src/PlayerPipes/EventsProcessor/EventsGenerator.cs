/*
 * Tracks per-object attributes for the event generators and copies them onto events. ObjectsHolder
 * maps object numbers to candidates, creating one through a caller-supplied factory the first time
 * a number is seen. Each candidate takes attributes from VAObject updates during its first ten
 * seconds. EventCandidate later writes a holder's stored gender, age, origin and suborigin into
 * the events of a batch whose object number the holder contains. Each EventsGenerator owns one
 * holder, so this state is not shared across generators or across preset switches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Ixnotro.Common.Models;
using Loggers;
using UtilsCommon;
using VAnalytics.Types;

namespace Player.Pipe.PlayerPipes.EventsProcessor {
    internal class ObjectCandidate {
        public int Num {
            get;
        }

        public DateTime Created {
            get;
        }

        public GenderModels Gender {
            get;
            internal set;
        }

        public int Age {
            get;
            internal set;
        }

        public OriginsModels Origin {
            get;
            internal set;
        }

        public OriginsSubModels Suborigin {
            get;
            internal set;
        }

        public ObjectCandidate(int num) {
            Num     = num;
            Created = DateTime.UtcNow;
        }

        /// <summary>
        /// Attributes are overwritten by each update inside the window and frozen afterwards; an
        /// update arriving at eleven seconds changes nothing.
        /// </summary>
        public virtual void Add(VAObject obj) {
            if (!InTime()) {
                return;
            }

            Gender    = (GenderModels)obj.VaGenderType;
            Age       = obj.FaceAge;
            Origin    = (OriginsModels)obj.VaOrigin;
            Suborigin = (OriginsSubModels)obj.VaVehType;
        }

        private bool InTime() {
            // Duration takes the absolute value, so a clock stepping backwards still yields a
            // non-negative age.
            return (DateTime.UtcNow - Created).Duration() < TimeSpan.FromSeconds(10);
        }
    }

    internal class ObjectsHolder {
        internal void UpdateObject(VAObject obj, Func<int, ObjectCandidate> candidateCtor) {
            // A missing key and a stored null are treated alike: the factory runs and the entry is
            // replaced.
            if (!_objects.ContainsKey(obj.Num) || _objects[obj.Num] is null) {
                _objects[obj.Num] = candidateCtor(obj.Num);
            }

            _objects[obj.Num].Add(obj);
        }

        internal bool Contains(int num) {
            return _objects.ContainsKey(num);
        }

        public ObjectCandidate GetCandidate(int num) {
            // The Dictionary indexer throws KeyNotFoundException for unknown numbers, so callers
            // check Contains first, as EventCandidate.GetEvent does.
            return _objects[num];
        }

        public void RemoveOldest() {
            // Removes candidates created more than sixty minutes ago. The keys are copied to an
            // array first, because removing entries while enumerating the dictionary would throw.
            _objects
                .Where(i => (DateTime.UtcNow - i.Value.Created).Duration() > TimeSpan.FromMinutes(60))
                .Select(i => i.Key)
                .ToArray()
                .ForEach(i => { _objects.Remove(i); }, e => LoggerEx.Log(e));
        }

        /// <summary>
        /// Per instance, so every ObjectsHolder, and therefore every generator, keeps its own map of
        /// object numbers.
        /// </summary>
        private readonly Dictionary<int, ObjectCandidate> _objects = new
            Dictionary<int, ObjectCandidate>();
    }


    internal abstract class EventsGenerator {

        internal ObjectsHolder      ObjHolder { get; set; }

        protected readonly System.IObservable<Ixnotro.Common.Models.EventModelsCollection> _observeEvents;
        protected readonly System.IObservable<VAnalytics.Types.VAMetadata> _obsMetadata;

        /// <summary>
        /// Produces the generator's event stream, which EventsEmitter subscribes to through Switch.
        /// </summary>
        public abstract System.IObservable<Ixnotro.Common.Models.EventModelsCollection>				        Run();

        protected EventsGenerator(
            System.IObservable<Ixnotro.Common.Models.EventModelsCollection>  observeEvents,
                System.IObservable<VAnalytics.Types.VAMetadata>              obsMetadata
        ) {
            ObjHolder                  = new ObjectsHolder();
            _observeEvents             = observeEvents;
            _obsMetadata               = obsMetadata;
        }

        protected class ObjectCandidateFace : ObjectCandidate {
            private class GenderProbe {
                public int Counter { get; protected set; }
                public GenderModels Gender { get; }

                public GenderProbe(GenderModels gender) {
                    Gender = gender;
                }

                public void Add() {
                    Counter++;
                }
            }

            private Dictionary<VaGenderType, GenderProbe> _map;

            public ObjectCandidateFace(int num) : base(num) {
                _map = new Dictionary<VaGenderType, GenderProbe>() {
                    [VaGenderType.Female]   = new GenderProbe(GenderModels.Female),
                    [VaGenderType.Male]     = new GenderProbe(GenderModels.Male),
                    [VaGenderType.Unknown] = new GenderProbe(GenderModels.Unknown)
                };
            }

            /// <summary>
            /// Gender is chosen by vote. The base call may first set it from the latest object;
            /// then the probe for that gender is counted, and Gender becomes the probe with the
            /// highest count. Counting continues after the ten-second window, so Gender keeps
            /// following the vote while Age and Origin stay frozen. For example, updates Female,
            /// Female, Male give counts 2, 1, 0 and Gender Female.
            /// </summary>
            public override void Add(VAObject obj) {
                base.Add(obj);
                _map[obj.VaGenderType].Add();
                Gender = _map.Values
                    .OrderBy(i => i.Counter)
                    .Last()
                    .Gender;
            }
        }

        protected class EventCandidate {
            private readonly EventModelsCollection _event;
            public readonly DateTime               CreateTime = DateTime.UtcNow;

            public EventCandidate(EventModelsCollection @event) {
                _event = @event;
            }

            /// <summary>
            /// Mutates the wrapped events in place and returns the same collection. Events with no
            /// Object, or whose object number the holder lacks, keep their values.
            /// </summary>
            internal EventModelsCollection GetEvent(ObjectsHolder objHolder) {
                _event.Events
                    .Where(i => i.Object != null && objHolder.Contains(i.Object.Num))
                    .ForEach(e => {
                        var cdt = objHolder.GetCandidate(e.Object.Num);
                        e.Gender    = cdt.Gender;
                        e.Age       = cdt.Age;
                        e.Origin    = cdt.Origin;
                        e.SubOrigin = cdt.Suborigin;
                    }, e => LoggerEx.Log(e));

                return _event;
            }
        }
    }
}
