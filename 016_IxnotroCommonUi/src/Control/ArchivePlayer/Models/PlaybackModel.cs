/*
 * Describes one request that ArchiveVideoPlayer.Start consumes. It gives the file Path and its
 * start time From, plus PhysicalDuration and FromInterval, which drive seeking and speed.
 * EventsTiming is handed to PlaybackProgress.
 */
using System;

namespace Ixnotro.Common.Ui.Control.ArchivePlayer.Models
{
    public  class PlaybackModel
    {
        public string Path { get; }
        public TimeSpan FromInterval { get;  }
        public TimeSpan[] EventsTiming { get; }
        public DateTime From { get; }
        public TimeSpan PhysicalDuration { get; }
        public PlaybackModel(string path, DateTime from, TimeSpan physicalDuration, TimeSpan fromInterval, TimeSpan[] eventsTiming)
        {
            From = from;
            PhysicalDuration = physicalDuration;
            Path = path;
            FromInterval = fromInterval;
            EventsTiming = eventsTiming;
        }
    }
}
