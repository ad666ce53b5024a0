/*
 * Straight lines through two points, in integer (Line) and floating (LineF) form, sharing XML
 * serialization of the endpoints through LineBase. Each type clones itself, measures the distance
 * between its endpoints and intersects with another line of its kind, treating both lines as
 * unbounded.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace VeldaNia.Common
{
    [SuppressMessage( "ReSharper", "InconsistentNaming" )]
    [XmlType( TypeName = "Calibration.Line" )]
    public class Line : LineBase<Point>
    {
        /// <summary>
        /// The default endpoints differ, so a new line has a direction and nonzero length.
        /// </summary>
        public Line()
        {
            P1 = new Point( 0, 0 );
            P2 = new Point( 1, 1 );
        }

        public Line( int firstX, int firstY, int secondX, int secondY )
        {
            P1 = new Point( firstX, firstY );
            P2 = new Point( secondX, secondY );
        }

        public Line( Point first, Point second )
        {
            P1 = new Point( first );
            P2 = new Point( second );
        }

        public Line( Line line )
        {
            P1 = new Point( line.P1 );
            P2 = new Point( line.P2 );
        }

        /// <summary>
        /// Endpoints are compared in order, so a line and its reverse are not equal; this overload
        /// does not replace object.Equals.
        /// </summary>
        public bool Equals( Line r )
        {
            return P2.Equals( r.P2 ) && P1.Equals( r.P1 );
        }

        public override object Clone()
        {
            return new Line( this );
        }

        public double Length()
        {
            return ( P2 - P1 ).Length();
        }

        /// <summary>
        /// Solves P1 + t1*d1 = other.P1 + t2*d2 by Cramer's rule in floating point; t is not
        /// limited to 0..1, so the point may lie beyond either segment. For (0,0)-(2,2) and
        /// (0,2)-(2,0): d1 = (2,2), d2 = (2,-2), b1 = (0,2), det = 8, t1 = t2 = 0.5, and both sides
        /// give (1,1).
        /// </summary>
        public PointF Intersect( Line other )
        {
            var d1 = (PointF)( P2 - P1 );
            var d2 = (PointF)( other.P2 - other.P1 );
            var b1 = (PointF)( other.P1 - P1 );

            var det = -( d1.X * d2.Y - d1.Y * d2.X );
            // A zero determinant means the directions are parallel; the tolerance is so small that
            // nearly parallel lines pass and yield a very distant point.
            if( Math.Abs( det ) <= double.Epsilon )
            {
                // The "coincide" message is chosen only when both lines start at the same point;
                // other overlapping lines report "parallel".
                if( b1.Length() <= double.Epsilon )
                {
                    throw new Exception( "Cannot find lines intersection: lines coincide." );
                }
                throw new Exception( "Cannot find lines intersection: lines are parallel." );
            }

            var tSource = d2.X * b1.Y - d2.Y * b1.X;
            var tMatch = d1.X * b1.Y - d1.Y * b1.X;
            var t1 = tSource / det;
            var t2 = tMatch / det;

            var pSource = (PointF)P1 + d1 * t1;
            var pMatch = (PointF)other.P1 + d2 * t2;

            // Both parametric points should agree; averaging them balances the rounding error from
            // each side.
            return ( pSource + pMatch ) * 0.5;
        }
    }

    [SuppressMessage( "ReSharper", "InconsistentNaming" )]
    [XmlType( TypeName = "Calibration.LineF" )]
    public class LineF : LineBase<PointF>
    {
        public LineF()
        {
            P1 = new PointF( 0.0, 0.0 );
            P2 = new PointF( 1.0, 1.0 );
        }

        public LineF( double firstX, double firstY, double secondX, double secondY )
        {
            P1 = new PointF( firstX, firstY );
            P2 = new PointF( secondX, secondY );
        }

        public LineF( PointF first, PointF second )
        {
            P1 = new PointF( first );
            P2 = new PointF( second );
        }

        public LineF( LineF line )
        {
            P1 = new PointF( line.P1 );
            P2 = new PointF( line.P2 );
        }

        public override object Clone()
        {
            return new LineF( this );
        }

        public double Length()
        {
            return ( P2 - P1 ).Length();
        }

        /// <summary>
        /// Same computation as Line.Intersect, done directly on floating points.
        /// </summary>
        public PointF Intersect( LineF other )
        {
            var d1 = P2 - P1;
            var d2 = other.P2 - other.P1;
            var b1 = other.P1 - P1;

            var det = -( d1.X * d2.Y - d1.Y * d2.X );
            if( Math.Abs( det ) <= double.Epsilon )
            {
                if( b1.Length() <= double.Epsilon )
                {
                    throw new Exception( "Cannot find lines intersection: lines coincide." );
                }
                throw new Exception( "Cannot find lines intersection: lines are parallel." );
            }

            var tSource = d2.X * b1.Y - d2.Y * b1.X;
            var tMatch = d1.X * b1.Y - d1.Y * b1.X;
            var t1 = tSource / det;
            var t2 = tMatch / det;

            var pSource = P1 + d1 * t1;
            var pMatch = other.P1 + d2 * t2;

            return ( pSource + pMatch ) * 0.5;
        }
    }

    /// <summary>
    /// TPoint must be creatable with new() so that points can be built while reading, or filled in
    /// when missing while writing.
    /// </summary>
    public abstract class LineBase<TPoint> : IXmlSerializable, ICloneable where TPoint : IXmlSerializable, ICloneable, new()
    {
        public abstract object Clone();

        public TPoint P1 { get; set; }
        public TPoint P2 { get; set; }

        public virtual XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Expects the reader at a &lt;p1&gt; element followed by &lt;p2&gt;, each wrapping one
        /// point's XML; new points are created first because each point's ReadXml fills an existing
        /// object.
        /// </summary>
        public virtual void ReadXml( XmlReader reader )
        {
            P1 = new TPoint();
            P2 = new TPoint();

            reader.ReadStartElement( "p1" );
            P1.ReadXml( reader );
            reader.ReadEndElement();

            reader.ReadStartElement( "p2" );
            P2.ReadXml( reader );
            reader.ReadEndElement();
        }

        public virtual void WriteXml( XmlWriter writer )
        {
            // Missing endpoints are replaced with default points and stored back on the line, so
            // the output always has both elements.
            if( P1 == null )
            {
                P1 = new TPoint();
            }
            if( P2 == null )
            {
                P2 = new TPoint();
            }

            writer.WriteStartElement( "p1" );
            P1.WriteXml( writer );
            writer.WriteEndElement();

            writer.WriteStartElement( "p2" );
            P2.WriteXml( writer );
            writer.WriteEndElement();
        }
    }
}
