/*
 * Detector that accepts every object unless its guid is on an exclusion list. It builds output
 * collections from an event array plus the counters and recording details kept from a source
 * collection. Object disappearance and scene resets need no action here.
 */
using System;
using System.Linq;
using Ixnotro.Common.Models;

namespace Player.Pipe.PlayerPipes.EventsProcessor
{
    // Способ разделять
    internal class CommonDetector : IDetector
    {
        private Guid[] _excluded;

        public bool Belongs(Guid? guid)
        {
            // With no exclusion list set, or no guid given, the object counts as belonging;
            // otherwise it belongs only when its guid is not listed.
            if (_excluded == null || !guid.HasValue)
            {
                return true;
            }

            return !_excluded.Any(i => i == guid);
        }

        public EventModelsCollection Generate(
            EventModel[] evnts, 
            EventDataInfo dataInf
            )
        {
            return new EventModelsCollection(evnts, dataInf.Counters, dataInf.TypedCounters, dataInf.RecordingStart, dataInf.StorageSnapshotName, dataInf.RecentSnapshotName, dataInf.RecordingName, dataInf.RecordingPath);
        }

        public void ObjectDissapear(int num)
        {
        }

        public void SceneReset()
        {
        }

        internal void Exclude(Guid[] rules)
        {
            _excluded = rules;
        }
    }
}
