/*
 * Immutable record pairing a file path with its start time, duration and a separate millisecond
 * value, all fixed at construction and never changed afterwards.
 */
using System;
namespace Ixnotro.Common.Ui.Control.ArchivePlayer
{
    public class FileTime
    {
        public FileTime(string path, DateTime startTime, TimeSpan duration, double milleseconds)
        {
            Path = path;
            Milleseconds = milleseconds;
            StartTime = startTime;
            Duration = duration;
        }

        public string Path { get; }


        /// <summary>
        /// Stored as given by the caller; nothing here derives it from Duration or checks that the
        /// two agree.
        /// </summary>
        public double Milleseconds { get; }

        public DateTime StartTime { get; }

        public TimeSpan Duration { get; }
    }
}
