namespace VeldaNia.Common
{
    /// <summary>
    /// Rectangle given by its top-left and bottom-right corners in frame pixels.
    /// </summary>
    public class Rectangle
    {
        public Point TopLeft { get; set; }
        public Point BottomRight { get; set; }

        public Rectangle()
        {
            TopLeft = new Point();
            BottomRight = new Point();
        }

        public Rectangle( Point topLeft, Point bottomRight )
        {
            TopLeft = new Point( topLeft );
            BottomRight = new Point( bottomRight );
        }
    }

    /// <summary>
    /// Rectangle with floating-point corners, used for relative and normalised coordinates.
    /// </summary>
    public class RectangleF
    {
        public PointF TopLeft { get; set; }
        public PointF BottomRight { get; set; }

        public RectangleF()
        {
            TopLeft = new PointF();
            BottomRight = new PointF();
        }

        public RectangleF( PointF topLeft, PointF bottomRight )
        {
            TopLeft = new PointF( topLeft );
            BottomRight = new PointF( bottomRight );
        }
    }
}
