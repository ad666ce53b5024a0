/*
 * Immutable camera setup data: an id plus a map from string keys to Sources, each holding a type
 * string, a name and one Options object. Options is abstract; the variants declared here are zone,
 * line and speed. All three share a color and a coordinate array and differ only in their
 * direction data. Constructors store the dictionary and arrays by reference, without copying or
 * validating them.
 */
using System.Collections.Generic;

namespace Ixnotro.Communication.Common.Types
{
    public class CameraInit
    {
        public string Id { get; }
        public IReadOnlyDictionary<string, Sources> CameraSources { get; }

        public CameraInit(string id, IReadOnlyDictionary<string, Sources> cameraSources)
        {
            Id = id;
            CameraSources = cameraSources;
        }

        public class Sources
        {
            public string Type { get; }
            public abstract class Options
            {
                public Point[] Coords { get; }

                public int Color { get; }

                public Options(int color, Point[] coords)
                {
                    Color = color;
                    Coords = coords;
                }
            }

            public class ZoneOptions : Options
            {
                public ZoneOptions(int color, Point[] coords) : base(color, coords)
                {
                }
            }
            public class LineOptions : Options
            {
                public int Direction { get; }

                public LineOptions(int direction,int color, Point[] points)
                    : base(color, points)
                {
                    Direction = direction;
                }
            }
            public class SpeedOptions : Options
            {
                /// <summary>
                /// Unlike LineOptions, this holds an array of direction values rather than a single
                /// one.
                /// </summary>
                public int[] Direction { get; }

                public SpeedOptions(int[] direction, int color, Point[] points)
                    : base(color, points)
                {
                    Direction = direction;
                }
            }

            public class Point
            {
                public double X;
                public double Y;

                /// <summary>
                /// Builds a new two-element array in X, Y order, so X=3.5, Y=2 gives [3.5, 2].
                /// </summary>
                public double[] ToArray() => new[] { X, Y };
            }

            public string Name { get; }


            public Options CameraOptions { get; }

            public Sources(string type, string name,Options cameraOptions)
            {
                Type = type;
                Name = name;
                CameraOptions = cameraOptions;
            }
        }
    }

}
