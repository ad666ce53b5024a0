/*
 * Holds a media path and an absolute start time, both set once by the constructor.
 */
using System;

namespace Ixnotro.Common.Ui.Control.ArchivePlayer.Models
{
    public class AbsolutePlaybackModel
    {
        public string Path { get; }
        public DateTime From { get; }

        public AbsolutePlaybackModel(string path, DateTime from)
        {
            Path = path;
            From = from;
        }
    }
}
