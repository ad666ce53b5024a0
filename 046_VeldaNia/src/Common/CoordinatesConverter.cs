/*
 * Maps pixel positions to the normalized range used by ONVIF, -1 to 1 on each axis with y pointing
 * up, and back again. The scalar X and Y functions hold the formulas, and the point, line,
 * height-marker and rectangle overloads convert each point through them, passing the flipped flag
 * along. screenSize carries the width in X and the height in Y.
 */
using System;
using System.Drawing;
using Calibration = VeldaNia.Calibration;

namespace VeldaNia.Common
{
    public static class CoordinatesConverter
    {
        /// <summary>
        /// Clamps x into [min, max]; if min exceeds max the result is min.
        /// </summary>
        public static int RestrictRange( int x, int min, int max )
        {
            return Math.Max( min, Math.Min( max, x ) );
        }

        public static double ToOnvifX( int x, System.Drawing.Point screenSize )
        {
            // Maps 0 to -1 and the width to 1; with width 640, x = 320 gives 0 and x = 480 gives
            // 0.5.
            return ( 2 * x - screenSize.X ) / (double)screenSize.X;
        }

        public static double ToOnvifY( int y, System.Drawing.Point screenSize, bool flipped = false )
        {
            // Row 0 maps to 1 and the full height to -1, because screen rows grow downward;
            // flipped negates the result. With height 480, y = 120 gives 0.5.
            return ( -2 * y + screenSize.Y ) / (double)screenSize.Y * ( flipped ? -1.0 : 1.0 );
        }

        public static int FromOnvifX( double x, System.Drawing.Point screenSize )
        {
            // Inverse of ToOnvifX, rounded to the nearest pixel (Math.Round sends halves to the
            // even neighbour) and clamped to the last column: x = 1 with width 640 gives 640,
            // returned as 639.
            return RestrictRange( (int)Math.Round( ( 0.5 + x / 2 ) * screenSize.X ), 0, screenSize.X - 1 );
        }

        public static int FromOnvifY( double y, System.Drawing.Point screenSize, bool flipped = false )
        {
            // Using the same flip sign undoes ToOnvifY called with the same flag; with height 480,
            // y = 0.5 gives 120.
            return RestrictRange( (int)Math.Round( ( 0.5 - y * ( flipped ? -1.0 : 1.0 ) / 2 ) * screenSize.Y ), 0, screenSize.Y - 1 );
        }

        /// <summary>
        /// Same formula as the double overload, for float input.
        /// </summary>
        public static int FromOnvifX( float x, System.Drawing.Point screenSize )
        {
            return RestrictRange( (int)Math.Round( ( 0.5 + x / 2 ) * screenSize.X ), 0, screenSize.X - 1 );
        }

        public static int FromOnvifY( float y, System.Drawing.Point screenSize, bool flipped = false )
        {
            return RestrictRange( (int)Math.Round( ( 0.5 - y * ( flipped ? -1.0 : 1.0 ) / 2 ) * screenSize.Y ), 0, screenSize.Y - 1 );
        }

        public static PointF ToOnvif( Point p, System.Drawing.Point screenSize, bool flipped = false )
        {
            return new PointF( (float)ToOnvifX( p.X, screenSize ), (float)ToOnvifY( p.Y, screenSize, flipped ) );
        }

        public static Point FromOnvif( PointF p, System.Drawing.Point screenSize, bool flipped = false )
        {
            return new Point( FromOnvifX( p.X, screenSize ), FromOnvifY( p.Y, screenSize, flipped ) );
        }

        public static Point FromOnvif( PointF p, Point screenSize, bool flipped = false )
        {
            // The casts select the System.Drawing.Point form of the scalar conversions.
            return new Point( FromOnvifX( p.X, (System.Drawing.Point)screenSize ), FromOnvifY( p.Y, (System.Drawing.Point)screenSize, flipped ) );
        }

        public static LineF ToOnvif( Line line, System.Drawing.Point screenSize, bool flipped = false )
        {
            return new LineF( ToOnvif( line.P1, screenSize, flipped ), ToOnvif( line.P2, screenSize, flipped ) );
        }

        public static Line FromOnvif( LineF line, System.Drawing.Point screenSize, bool flipped = false )
        {
            return new Line( FromOnvif( line.P1, screenSize, flipped ), FromOnvif( line.P2, screenSize, flipped ) );
        }

        public static Calibration.HeightMarkersF ToOnvif( Calibration.HeightMarkers markers, System.Drawing.Point screenSize, bool flipped = false )
        {
            return new Calibration.HeightMarkersF( ToOnvif( markers.First, screenSize, flipped ),
                                                   ToOnvif( markers.Second, screenSize, flipped ), markers.Height );
        }

        public static Calibration.HeightMarkers FromOnvif( Calibration.HeightMarkersF markersF, System.Drawing.Point screenSize, bool flipped = false )
        {
            return new Calibration.HeightMarkers( FromOnvif( markersF.First, screenSize, flipped ),
                                                  FromOnvif( markersF.Second, screenSize, flipped ), (int)markersF.Height );
        }

        public static RectangleF ToOnvif( Rectangle rectangle, System.Drawing.Point screenSize, bool flipped = false )
        {
            // Each corner is mapped on its own, so in ONVIF space the TopLeft corner ends up with
            // the larger y value.
            return new RectangleF( ToOnvif( rectangle.TopLeft, screenSize, flipped ), ToOnvif( rectangle.BottomRight, screenSize, flipped ) );
        }

        public static Rectangle FromOnvif( RectangleF rectangle, System.Drawing.Point screenSize, bool flipped = false )
        {
            return new Rectangle( FromOnvif( rectangle.TopLeft, screenSize, flipped ), FromOnvif( rectangle.BottomRight, screenSize, flipped ) );
        }
    }
}
