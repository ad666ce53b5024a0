/*
 * Start time and integer duration of a recording; it has no serializer attributes.
 */
using System;

namespace Ixnotro.Common.Models
{
    public class RecordingMetadata
    {
        public DateTime StartTime { get; set; }
        public int Duration { get; set; }

        public RecordingMetadata() { }
    }
}
