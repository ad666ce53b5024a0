/*
 * Immutable description of one archived video file, built once from raw values. A physical
 * duration of 0 falls back to the plain duration. AspectRatio divides Width by Height as doubles,
 * so 1920 x 1080 gives about 1.778, and a height of 0 yields infinity or NaN rather than an
 * exception.
 */
using System;

namespace Ixnotro.Common.Ui.Control.VideoFilesList.Models
{
    public class ArchiveFileDescriptor
    {
        public ArchiveFileDescriptor(string name, string path, DateTime date, int duration, int physDuration, int width, int height)
        {
            Name = name;
            Path = path;
            Date = date;
            Duration = duration;
            PhysicalDuration = physDuration == 0 ? duration : physDuration;
            Width = width;
            Height = height;
            AspectRatio = (double)Width / Height;
        }

        public string Name { get; }

        public string Path { get; }

        public DateTime Date { get; }

        public int Duration { get; }

        public int PhysicalDuration { get; }

        public int Width { get; }

        public int Height { get; }

        public double AspectRatio { get; }
    }
}
