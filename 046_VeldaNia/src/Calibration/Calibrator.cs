using System;

namespace VeldaNia.Calibration
{
    public static class Calibrator
    {
        /// <summary>
        /// Takes the camera as looking down at the same slope as manual calibration (89 degrees)
        /// from cameraHeight metres. Seen from there the floor has one scale, so the marker's real
        /// length over its length on screen gives the view angle. ratio is frame width over
        /// height: in normalised coordinates both axes span 2, so a vertical step is divided by
        /// it. Example: height 3, marker 0.5 m drawn 0.25 wide gives atan(0.5 / 0.75), about 33.7
        /// degrees.
        /// </summary>
        public static CalibrationParameters CalibrateByHorizontalMarker( double ratio, HorizontalMarkerF marker, double cameraHeight )
        {
            var d = marker.Line.P2 - marker.Line.P1;
            var screenLength = Math.Sqrt( d.X * d.X + d.Y / ratio * ( d.Y / ratio ) );
            var halfViewAngle = Math.Atan( marker.Length / ( screenLength * cameraHeight ) );
            return new CalibrationParameters( 89 / 180d * Math.PI, halfViewAngle, cameraHeight );
        }
    }
}
