/*
 * Serializable settings bags for a channel. One covers archive storage: event types to store,
 * archive sizes and paths, and removal on delete. The other covers recording: format, triggering
 * events, schedule, origin, bitrate, fps and chunk size. Neither holds any logic.
 */
using System;
using Ixnotro.Common;
using Ixnotro.Common.Models;
using Ixnotro.Core.Configs;

namespace Player.Contracts
{
    [Serializable]
    public class ChannelStorageModel
    {
        /// <summary>
        /// None of the array properties is initialized, so each stays null until a caller or
        /// deserializer sets it.
        /// </summary>
        public EventTypeModels[] EventsTypesToStore { get; set; }
        public bool RemoveMediaOnDelete { get; set; }
        public int SnapshotArchiveSize { get; set; }
        public string SnapshotsArchivePath { get; set; }
        public int VideoArchiveSize { get; set; }
        public string VideoArchivePath { get; set; }
    }

    [Serializable]
    public class ChannelRecordingModel
    {
        public ERecFileFormats FileFormat { get; set; }
        public EventTypeModels[] SingleEventTypes { get; set; }
        public LongEventPair[] LongEventPairs { get; set; }
        public Ixnotro.Common.Types.ERecordingStatuses Status { get; set; }
        public WeekDayInterval[] TimeIntervals { get; set; }
        public OriginsModels[] Origin { get; set; }
        public bool NewRecordOnSingleEvent { get; set; }
        public bool TimedEventsRecording { get; set; }
        public int Bitrate { get; set; }
        public int Fps { get; set; }
        public int ChunkSize { get; set; }
    }
}
