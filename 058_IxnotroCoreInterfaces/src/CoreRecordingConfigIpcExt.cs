/*
 * Converts recording settings between the IPC form and the core recording model in both
 * directions, field by field, through each side's full constructor.
 */
using System.Linq;
using Ixnotro.Core.Configs;

namespace Ixnotro.Core.Interfaces
{
    public static class CoreRecordingConfigIpcExt
    {
        public static CoreRecordingConfigModel CreateCoreRecordingModel(this CoreRecordingConfigIpc record)
        {
            // SingleEventTypes and LongEventPairs are passed as fresh array copies, while
            // TimeIntervals and Origin are passed as they are; a null SingleEventTypes or
            // LongEventPairs throws in ToArray.
            return new CoreRecordingConfigModel(
                record.FileFormat,
                record.SingleEventTypes.ToArray(),
                record.LongEventPairs.ToArray(),
                record.Status,
                record.TimeIntervals,
                record.Origin,
                record.NewRecordOnSingleEvent,
                record.TimedEventsRecording, record.Bitrate, record.Fps, record.ChunkSize);
        }

        /// <summary>
        /// Shares the name of the overload above; C# picks between them by the receiver's type. The
        /// IPC constructor then copies the time intervals itself.
        /// </summary>
        public static CoreRecordingConfigIpc CreateCoreRecordingModel(this CoreRecordingConfigModel record)
        {
            return new CoreRecordingConfigIpc(
                record.FileFormat,
                record.SingleEventTypes.ToArray(),
                record.LongEventPairs.ToArray(),
                record.Status,
                record.TimeIntervals,
                record.Origin,
                record.NewRecordOnSingleEvent,
                record.TimedEventsRecording,record.Bitrate, record.Fps, record.ChunkSize);
        }
    }
}
