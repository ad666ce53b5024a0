/*
 * Holds one output frame's width, height, Plane and timestamp, all set once by the constructor and
 * exposed through get-only properties.
 */
using System.Reactive.Subjects;
using Loggers;
using Player.Interfaces;
using UtilsIPC;

namespace Player.Pipe.PlayerPipes
{
    class OutputFrame
    {
        public int Width { get; }
        public int Height { get; }
        public Plane Plane { get;  }
        public double Timestamp { get;  }

        public OutputFrame(int width, int height, Plane plane, double timestamp)
        {
            Width = width;
            Height = height;
            Plane = plane;
            Timestamp = timestamp;
        }
    }
}
