/*
 * Holds a source collection's counters and recording details, copied once at construction, so a
 * detector can later build new collections around a different event array.
 */
using System;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;

namespace Player.Pipe.PlayerPipes.EventsProcessor
{
    public class EventDataInfo
    {


        /// <summary>
        /// The arrays are assigned by reference, so changes made later to their elements in the
        /// source collection also show through here.
        /// </summary>
        public EventDataInfo(EventModelsCollection evnt)
        {
            Counters = evnt.Counters;
            TypedCounters = evnt.TypedCounters;
            RecordingName = evnt.RecordingName;
            RecordingPath = evnt.RecordingPath;
            StorageSnapshotName = evnt.StorageSnapshotName;
            RecentSnapshotName = evnt.RecentSnapshotName;
            RecordingStart = evnt.RecordingStart;
        }

        public DateTime RecordingStart { get; }
        public CommonCounter[] Counters { get; }
        public TypedCounter[] TypedCounters { get; }
        public string RecordingName { get; }
        public string RecordingPath { get; }
        public EventModel[] Events { get; }
        public string StorageSnapshotName { get; }
        public string RecentSnapshotName { get; }
    }
}
