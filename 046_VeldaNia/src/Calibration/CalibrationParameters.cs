using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using VeldaNia.Common;

namespace VeldaNia.Calibration
{
    public enum CalibrationTypes
    {
        Horisontal,
        Manual
    }

    /// <summary>
    /// Camera pose: slope of the optical axis below the horizon and half the horizontal view
    /// angle, both in radians, and the height above the floor in metres.
    /// </summary>
    [XmlType( TypeName = "Calibration.CalibrationParameters" )]
    public class CalibrationParameters : IXmlSerializable, ICloneable
    {
        public double SlopeAngle { get; set; }
        public double HalfViewAngle { get; set; }
        public double CameraHeight { get; set; }

        /// <summary>
        /// Default is a camera 3 m high looking almost straight down with a 90 degree view.
        /// </summary>
        public CalibrationParameters()
        {
            SlopeAngle = 89 / 180d * Math.PI;
            HalfViewAngle = Math.PI / 4;
            CameraHeight = 3;
        }

        public CalibrationParameters( double slopeAngle, double halfViewAngle, double cameraHeight )
        {
            SlopeAngle = slopeAngle;
            HalfViewAngle = halfViewAngle;
            CameraHeight = cameraHeight;
        }

        public object Clone()
        {
            return new CalibrationParameters( SlopeAngle, HalfViewAngle, CameraHeight );
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml( XmlReader reader )
        {
            SlopeAngle = XmlUtils.ReadDouble( reader, "slope_angle" );
            HalfViewAngle = XmlUtils.ReadDouble( reader, "half_view_angle" );
            CameraHeight = XmlUtils.ReadDouble( reader, "camera_height" );
        }

        public void WriteXml( XmlWriter writer )
        {
            XmlUtils.Write( writer, SlopeAngle, "slope_angle" );
            XmlUtils.Write( writer, HalfViewAngle, "half_view_angle" );
            XmlUtils.Write( writer, CameraHeight, "camera_height" );
        }
    }
}
