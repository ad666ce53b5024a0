/*
 * Bundles the output of one recording for serialization: the events, plain and typed rule
 * counters, the recording start, the recording name and path, and two snapshot names. The getter
 * and setter of RecordingStart both turn DateTime.MinValue into a tick-zero value with Utc kind.
 * As a result, a zero start always reads back as Utc whether it came from the field initializer, a
 * default DateTime or deserialization. Default builds an empty instance stamped with the current
 * UTC time.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Ixnotro.Common.Models
{
    [DataContract]
    [Serializable]
    public class EventModelsCollection
    {
        /// <summary>
        /// Tick zero with Utc kind; this equals DateTime.MinValue, because DateTime equality
        /// compares ticks and ignores Kind.
        /// </summary>
        private DateTime _recordingStart = new DateTime(0, DateTimeKind.Utc);
        [DataMember]
        public DateTime RecordingStart
        {
            get
            {
                // This also matches the initial Utc value, because Kind is ignored in the
                // comparison; a fresh Utc tick-zero value is returned either way.
                if(_recordingStart == DateTime.MinValue)
                {
                    return new DateTime(0, DateTimeKind.Utc);
                }

                return _recordingStart;
            }
            set
            {
                // A MinValue of Local or Unspecified kind, such as default(DateTime), is stored in
                // its Utc form instead.
                if(value == DateTime.MinValue)
                {
                    _recordingStart = new DateTime(0, DateTimeKind.Utc);
                }
                else
                {
                    _recordingStart = value;

                }
            }
        }

        /// <summary>
        /// Each read creates a new instance with empty arrays, empty strings and a RecordingStart
        /// of DateTime.UtcNow, so two reads differ in their start time.
        /// </summary>
        public static EventModelsCollection Default => new EventModelsCollection(new EventModel[] { }, new CommonCounter[] { }, new TypedCounter[] {}, DateTime.UtcNow, "", "", "", "");

        public EventModelsCollection()
        {
        }

        /// <param name="recordingStart">The timestamp of the first frame in the video stream. (UTC)</param>
        public EventModelsCollection(EventModel[] events, CommonCounter[] counters, TypedCounter[] typedCounters, DateTime recordingStart, 
            string storageSnapshotName, string recentSnapshotName, string recordingName, string recordingPath)
        {
            RecordingStart = recordingStart;
            Counters = counters;
            TypedCounters = typedCounters;
            RecordingName = recordingName;
            RecordingPath = recordingPath;
            Events = events;
            StorageSnapshotName = storageSnapshotName;
            RecentSnapshotName = recentSnapshotName;
        }

        [DataMember]
        public CommonCounter[] Counters { get; set; }
        [DataMember]
        public TypedCounter[] TypedCounters { get; set; }

        [DataMember]
        public string RecordingName { get; set; }

        [DataMember]
        public string RecordingPath { get; set; }

        [DataMember]
        public EventModel[] Events { get; set; }

        [DataMember]
        public string StorageSnapshotName { get; set; }

        [DataMember]
        public string RecentSnapshotName { get; set; }
    }
}
