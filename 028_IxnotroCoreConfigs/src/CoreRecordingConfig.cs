/*
 * Defines XML-serializable recording settings: CoreRecordingConfig wraps all values in a nested
 * Config object, Create fills that object in one call, and GetValid hands it back. LongEventPair
 * and WeekDayInterval are element types of Config's arrays and provide content-based equality so
 * their entries can be compared by value.
 */
using System;
using System.Xml.Serialization;
using Ixnotro.Common.Models;
using Ixnotro.Common.Utils;
using UtilsCommon;

namespace Ixnotro.Core.Configs {
    [Serializable]
    public class CoreRecordingConfig {
        public Config Conf0 { get; set; }

        /// <summary>
        /// Returns Conf0 as stored, with no checks; a null conf throws NullReferenceException and a
        /// null Conf0 is returned as null.
        /// </summary>
        internal static Config GetValid(CoreRecordingConfig conf) {
            return conf.Conf0;
        }

        /// <summary>
        /// The arrays are assigned to the new Config as passed, not copied, and the explicit
        /// chunkSize replaces the default of 54.
        /// </summary>
        public static CoreRecordingConfig Create(int bitrate, ERecFileFormats fileFormat, int fps,
                                                 ERecStatuses status, LongEventPair[] longEventPairs,
                                                 EventTypeModels[] singleEventTypes, WeekDayInterval[] timeIntervals,
                                                 OriginsModels[] origin, bool newRecordOnSingleEvent,
                                                 bool timedEventsRecording, int chunkSize) {
            return new CoreRecordingConfig() {
                                                 Conf0 = new Config() {
                                                                          Bitrate = bitrate,
                                                                          FileFormat = fileFormat,
                                                                          Fps = fps,
                                                                          Status = status,
                                                                          LongEventPairs = longEventPairs,
                                                                          SingleEventTypes = singleEventTypes,
                                                                          TimeIntervals = timeIntervals,
                                                                          Origin = origin,
                                                                          NewRecordOnSingleEvent =
                                                                              newRecordOnSingleEvent,
                                                                          TimedEventsRecording = timedEventsRecording,
                                                                          ChunkSize = chunkSize
                                                                      }
                                             };
        }

        /// <summary>
        /// Public settable properties and a default constructor let XmlSerializer rebuild this
        /// object; values absent from the XML keep their initial values.
        /// </summary>
        public class Config {
            public ERecFileFormats FileFormat { get; set; }
            public ERecStatuses Status { get; set; }

            public EventTypeModels[] SingleEventTypes { get; set; }

            public LongEventPair[] LongEventPairs { get; set; }

            public WeekDayInterval[] TimeIntervals { get; set; }

            public OriginsModels[] Origin { get; set; }
            public bool TimedEventsRecording { get; set; }
            public bool NewRecordOnSingleEvent { get; set; }
            public int Bitrate { get; set; }
            public int Fps { get; set; }

            /// <summary>
            /// When a serialized config omits ChunkSize, deserialization leaves it at 54.
            /// </summary>
            public int ChunkSize { get; set; } = 54;
        }
    }


    [Serializable]
    public class LongEventPair: IEquatable<LongEventPair> {
        public EventTypeModels Start { get; set; }
        public EventTypeModels Stop { get; set; }

        /// <summary>
        /// Typed comparison only: a null argument gives false, otherwise both Start and Stop must
        /// match with ==.
        /// </summary>
        public bool Equals(LongEventPair other) {
            if (other == null)
                return false;

            return Start == other.Start && Stop == other.Stop;
        }
    }

    [Serializable]
    public class WeekDayInterval {
        public Common.Types.WeekDays Day { get; set; }


        public int[] Interval { get; set; }

        /// <summary>
        /// Both operators go through the static Equals, so null == null is true and null ==
        /// non-null is false.
        /// </summary>
        public static bool operator ==(WeekDayInterval m1, WeekDayInterval m2) {
            return Equals(m1, m2);
        }

        public static bool operator !=(WeekDayInterval m1, WeekDayInterval m2) {
            return !Equals(m1, m2);
        }

        /// <summary>
        /// The is test rejects null and objects of other types before the static comparison runs.
        /// </summary>
        public override bool Equals(object obj) {
            return obj is WeekDayInterval && Equals(this, (WeekDayInterval) obj);
        }

        public override int GetHashCode() {
            return Tuple.Create(Tuple.Create(Day, Interval ?? new int[0])).GetHashCode();
        }

        /// <summary>
        /// Order matters: reference equality first covers two nulls, then a single null returns
        /// false before any member is read; otherwise Day must match and Interval is compared
        /// element-wise through ArrayEquals.
        /// </summary>
        private static bool Equals(WeekDayInterval m1, WeekDayInterval m2) {
            if (ReferenceEquals(m1, m2)) return true;
            if (m1 is null) return false;
            if (m2 is null) return false;

            return m1.Day == m2.Day && m1.Interval.ArrayEquals(m2.Interval);
        }
    }
}
