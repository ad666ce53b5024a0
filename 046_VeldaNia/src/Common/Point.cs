using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace VeldaNia.Common
{
    /// <summary>
    /// Integer point in frame pixels; a class so that line end points can be changed in place.
    /// </summary>
    [XmlType( TypeName = "Calibration.Point" )]
    public class Point : IXmlSerializable, ICloneable
    {
        public int X { get; set; }
        public int Y { get; set; }

        public Point()
        {
        }

        public Point( int x, int y )
        {
            X = x;
            Y = y;
        }

        public Point( Point p )
        {
            X = p.X;
            Y = p.Y;
        }

        public object Clone()
        {
            return new Point( this );
        }

        public double Length()
        {
            return Math.Sqrt( (double)X * X + (double)Y * Y );
        }

        public static Point operator -( Point a, Point b )
        {
            return new Point( a.X - b.X, a.Y - b.Y );
        }

        public static implicit operator PointF( Point p )
        {
            return new PointF( p.X, p.Y );
        }

        public static explicit operator System.Drawing.Point( Point p )
        {
            return new System.Drawing.Point( p.X, p.Y );
        }

        /// <summary>
        /// A size is taken as the point (Width, Height), as frame sizes are kept.
        /// </summary>
        public static implicit operator Point( System.Drawing.Size s )
        {
            return new Point( s.Width, s.Height );
        }

        public override bool Equals( object obj )
        {
            return obj is Point p && p.X == X && p.Y == Y;
        }

        public override int GetHashCode()
        {
            return X * 397 ^ Y;
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml( XmlReader reader )
        {
            X = XmlUtils.ReadInt( reader, "x" );
            Y = XmlUtils.ReadInt( reader, "y" );
        }

        public void WriteXml( XmlWriter writer )
        {
            XmlUtils.Write( writer, X, "x" );
            XmlUtils.Write( writer, Y, "y" );
        }
    }

    /// <summary>
    /// Floating-point point, used for normalised (ONVIF, -1..1) coordinates.
    /// </summary>
    [XmlType( TypeName = "Calibration.PointF" )]
    public class PointF : IXmlSerializable, ICloneable
    {
        public double X { get; set; }
        public double Y { get; set; }

        public PointF()
        {
        }

        public PointF( double x, double y )
        {
            X = x;
            Y = y;
        }

        public PointF( PointF p )
        {
            X = p.X;
            Y = p.Y;
        }

        public object Clone()
        {
            return new PointF( this );
        }

        public double Length()
        {
            return Math.Sqrt( X * X + Y * Y );
        }

        public static PointF operator +( PointF a, PointF b )
        {
            return new PointF( a.X + b.X, a.Y + b.Y );
        }

        public static PointF operator -( PointF a, PointF b )
        {
            return new PointF( a.X - b.X, a.Y - b.Y );
        }

        public static PointF operator *( PointF a, double k )
        {
            return new PointF( a.X * k, a.Y * k );
        }

        public override bool Equals( object obj )
        {
            return obj is PointF p && p.X == X && p.Y == Y;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() * 397 ^ Y.GetHashCode();
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml( XmlReader reader )
        {
            X = XmlUtils.ReadDouble( reader, "x" );
            Y = XmlUtils.ReadDouble( reader, "y" );
        }

        public void WriteXml( XmlWriter writer )
        {
            XmlUtils.Write( writer, X, "x" );
            XmlUtils.Write( writer, Y, "y" );
        }
    }
}
