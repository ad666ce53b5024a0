/*
 * Holds a media path and its duration, both read-only after construction.
 */
using System;

namespace Ixnotro.Common.Ui.Control.ArchivePlayer.Models
{
    public class MediaDurationModel
    {
        public string Path { get; }
        public TimeSpan Duration { get; }

        public MediaDurationModel(string path, TimeSpan duration)
        {
            Path = path;
            Duration = duration;
        }
    }
}
