/*
 * Holds a channel's recording settings in an immutable, serializable form for IPC: file format,
 * event triggers, weekly schedule, sources and encoding numbers. Values are set only through the
 * full constructor, since every property is get-only. The parameterless constructor leaves arrays
 * null and numbers zero.
 */
using System;
using System.Linq;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;
using Ixnotro.Core.Configs;

namespace Ixnotro.Core.Interfaces
{
    [Serializable]
    public class CoreRecordingConfigIpc
    {
        public ERecFileFormats FileFormat { get; }
        public EventTypeModels[] SingleEventTypes { get; }
        public LongEventPair[] LongEventPairs { get; }
        public ERecordingStatuses Status { get; }
        public WeekDayInterval[] TimeIntervals { get; }

        public OriginsModels[] Origin { get; }
        public bool NewRecordOnSingleEvent { get; }
        public bool TimedEventsRecording { get; }
        public int Bitrate { get; }
        public int Fps { get; }
        public int ChunkSize { get; }

        public CoreRecordingConfigIpc()
        {

        }

        public CoreRecordingConfigIpc(ERecFileFormats fileFormat, EventTypeModels[] singleEventTypes,
            LongEventPair[] longEventPairs, ERecordingStatuses status, WeekDayInterval[] timeIntervals, 
            OriginsModels[] origin, bool newRecordOnSingleEvent, bool timedEventsRecording, int bitrate
            , int fps, int chunkkSize)
        {
            // Deep-copies the schedule: each WeekDayInterval is rebuilt with its own copy of its
            // Interval sequence, so later edits to the caller's intervals do not reach this
            // object. A null timeIntervals throws here. The other arrays are kept as the same
            // references that were passed in.
            TimeIntervals = timeIntervals.Select(it=> new WeekDayInterval(){ Day = it.Day, Interval = it.Interval.ToArray()}).ToArray();
            TimedEventsRecording = timedEventsRecording;

            FileFormat = fileFormat;
            SingleEventTypes = singleEventTypes;
            LongEventPairs = longEventPairs;
            Status = status;
            Origin = origin;
            Bitrate = bitrate;
            Fps = fps;
            NewRecordOnSingleEvent = newRecordOnSingleEvent;
            ChunkSize = chunkkSize;
        }
    }
}
