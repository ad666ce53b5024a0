using VeldaNia.Common;

namespace VeldaNia.Calibration
{
    /// <summary>
    /// Two frame points marking the foot and head of an object of known height.
    /// </summary>
    public class HeightMarkers
    {
        public Point First { get; set; }
        public Point Second { get; set; }
        public int Height { get; set; }

        public HeightMarkers( Point first, Point second, int height )
        {
            First = first;
            Second = second;
            Height = height;
        }
    }

    /// <summary>
    /// HeightMarkers in normalised coordinates.
    /// </summary>
    public class HeightMarkersF
    {
        public PointF First { get; set; }
        public PointF Second { get; set; }
        public double Height { get; set; }

        public HeightMarkersF( PointF first, PointF second, double height )
        {
            First = first;
            Second = second;
            Height = height;
        }
    }
}
