/*
 * Converts recording settings both ways between the stored CoreRecordingConfig and the immutable
 * CoreRecordingConfigModel, copying each time interval into a new WeekDayInterval with its own
 * Interval array.
 */
using System.Linq;

namespace Ixnotro.Core.Configs
{
	internal static class CoreRecordingConfigEx
	{
		internal static CoreRecordingConfigModel Convert(this CoreRecordingConfig dev)
		{
			// Only the result of GetValid is read after this point, never dev itself.
			var cfg = CoreRecordingConfig.GetValid(dev);

			// Status is cast by its underlying number between the two status enums, so their
			// numeric values must stay aligned.
			return new CoreRecordingConfigModel(cfg.FileFormat, cfg.SingleEventTypes, cfg.LongEventPairs, (Ixnotro.Common.Types.ERecordingStatuses) cfg.Status,
			                                    cfg.TimeIntervals.Select((it) => new WeekDayInterval() {Day = it.Day, Interval = it.Interval.ToArray()}).ToArray(),
			                                    cfg.Origin, cfg.NewRecordOnSingleEvent, cfg.TimedEventsRecording,
			                                    cfg.Bitrate, cfg.Fps, cfg.ChunkSize);
		}

		internal static CoreRecordingConfig Convert(this CoreRecordingConfigModel dev)
		{
			return CoreRecordingConfig.Create(dev.Bitrate, dev.FileFormat, dev.Fps, (ERecStatuses) dev.Status, dev.LongEventPairs, dev.SingleEventTypes,
			                                  dev.TimeIntervals.Select((it) => new WeekDayInterval() {Day = it.Day, Interval = it.Interval.ToArray()}).ToArray(),
			                                  dev.Origin, dev.NewRecordOnSingleEvent, dev.TimedEventsRecording,
			                                  dev.ChunkSize);
		}
	}
}
