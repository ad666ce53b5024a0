/*
 * Holds one channel's recording settings as a read-only value with value equality. The constructor
 * deep-copies the time intervals and keeps the other arrays as given. Equality compares scalars
 * directly, the enum and pair arrays as unordered collections, and the time intervals pairwise in
 * order. The == and != operators and Equals(object) all route to the private static Equals, which
 * settles nulls and reference identity first.
 */
using System;
using System.Linq;
using Ixnotro.Common.Models;
using JetBrains.Annotations;

namespace Ixnotro.Core.Configs
{
	[Serializable]
	public class CoreRecordingConfigModel
	{
		[NotNull] public ERecFileFormats FileFormat { get; }

		[NotNull] public EventTypeModels[] SingleEventTypes { get; }

		[NotNull] public LongEventPair[] LongEventPairs { get; }

		[NotNull] public Ixnotro.Common.Types.ERecordingStatuses Status { get; }

		[NotNull] public WeekDayInterval[] TimeIntervals { get; }

		[NotNull] public OriginsModels[] Origin { get; }

		public bool NewRecordOnSingleEvent { get; }

		public bool TimedEventsRecording { get; }

		public int Bitrate { get; }

		public int Fps { get; }

		public int ChunkSize { get; }

		public static bool operator ==(CoreRecordingConfigModel m1, CoreRecordingConfigModel m2) => Equals(m1, m2);

		public static bool operator !=(CoreRecordingConfigModel m1, CoreRecordingConfigModel m2) => !Equals(m1, m2);

		/// <summary>
		/// Any other type, including null, gives false before the static comparison runs.
		/// </summary>
		public override bool Equals(object obj) => obj is CoreRecordingConfigModel && Equals(this, (CoreRecordingConfigModel) obj);

		/// <summary>
		/// Arrays contribute only their lengths, so two models that Equals calls equal also hash
		/// the same.
		/// </summary>
		public override int GetHashCode() => Tuple.Create(Tuple.Create(FileFormat, SingleEventTypes?.Length, LongEventPairs?.Length, Status),
		                                                  Tuple.Create(TimeIntervals?.Length, Origin?.Length, TimedEventsRecording, Bitrate, Fps, NewRecordOnSingleEvent, ChunkSize))
		                                          .GetHashCode();

		private static bool Equals(CoreRecordingConfigModel m1, CoreRecordingConfigModel m2)
		{
			if (ReferenceEquals(m1, m2))
				return true;

			if (ReferenceEquals(m1, null))
				return false;

			if (ReferenceEquals(m2, null))
				return false;

			// Origin and SingleEventTypes are projected to int arrays so they meet the IEquatable
			// constraint of ArrayEquals.
			if (m1.FileFormat != m2.FileFormat || m1.Status != m2.Status || !ArrayEquals(m1.Origin?.Select((t) => (int) t).ToArray(), m2.Origin?.Select((t) => (int) t).ToArray()) ||
			    m1.TimedEventsRecording != m2.TimedEventsRecording || m1.NewRecordOnSingleEvent != m2.NewRecordOnSingleEvent ||
			    m1.Bitrate != m2.Bitrate || m1.Fps != m2.Fps || m1.ChunkSize != m2.ChunkSize || !ArrayEquals(m1.SingleEventTypes?.Select((t) => (int) t).ToArray(), m2.SingleEventTypes?.Select((t) => (int) t).ToArray()) ||
			    !ArrayEquals(m1.LongEventPairs, m2.LongEventPairs))
				return false;

			// Time intervals are checked last, only after every other field has matched.
			return CompareTimeIntervals(m1.TimeIntervals, m2.TimeIntervals);
		}

		/// <summary>
		/// Unlike ArrayEquals, order matters here: element i of m1 is compared with element i of m2
		/// using WeekDayInterval's ==. Equal lengths are required first, so Zip never silently
		/// drops trailing items.
		/// </summary>
		private static bool CompareTimeIntervals(WeekDayInterval[] m1, WeekDayInterval[] m2)
		{
			if (m1 == m2)
				return true;

			if (m1 == null)
				return false;

			if (m2 == null)
				return false;

			if (m1.Length != m2.Length)
				return false;

			return m1.Zip(m2, (t1, t2) => t1 == t2).All((i) => i);
		}

		/// <summary>
		/// Order-insensitive: once the lengths match, each element of m1 only has to equal some
		/// element of m2, so [A, B] equals [B, A]. Two null arrays are equal, but one null array is
		/// not.
		/// </summary>
		private static bool ArrayEquals<T>(T[] m1, T[] m2) where T : IEquatable<T>
		{
			if (m1 == m2)
				return true;

			if (m1 == null)
				return false;

			if (m2 == null)
				return false;

			if (m1.Length != m2.Length)
				return false;

			return m1.All((f) => m2.Any((s) => s.Equals(f)));
		}

		public CoreRecordingConfigModel(ERecFileFormats fileFormat, EventTypeModels[] singleEventTypes, LongEventPair[] longEventPairs,
		                                Ixnotro.Common.Types.ERecordingStatuses status, WeekDayInterval[] timeIntervals,
		                                OriginsModels[] origin, bool newRecordOnSingleEvent, bool timedEventsRecording, int bitrate,
		                                int fps, int chunkkSize)
		{
			// Each interval is rebuilt with a copied Interval array, so later changes to the
			// caller's arrays cannot alter this model. A null timeIntervals makes Select throw.
			TimeIntervals = timeIntervals.Select((it) => new WeekDayInterval() {Day = it.Day, Interval = it.Interval.ToArray()})
			                             .ToArray();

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
