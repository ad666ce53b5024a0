/*
 * Holds eight direction values around a center point, with a start and an end point per direction,
 * and serializes only the values, as named XML elements.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using VeldaNia.Common;
using Point = System.Drawing.Point;

namespace VeldaNia.Model
{
    [SuppressMessage( "ReSharper", "InconsistentNaming" )]
    public class Rose : IXmlSerializable, System.ICloneable
    {
        /// <summary>
        /// Fixed length of every per-direction array.
        /// </summary>
        public const int DirectionCount = 8;        

        public Point Center { get; set; }
        public Point[] StartPoints { get; set; }
        public Point[] EndPoints { get; set; }
        public double[] Values { get; set; }

        public Rose()
        {
            Center = new Point();
            StartPoints = new Point[ DirectionCount ];
            EndPoints = new Point[ DirectionCount ];
            Values = new double[ DirectionCount ];
            for ( int i = 0; i < DirectionCount; i++ )
            {
                StartPoints[ i ] = new Point();
                EndPoints[ i ] = new Point();
                // Every direction value starts at 1.0.
                Values[ i ] = 1.0;
            }
        }

        /// <summary>
        /// Allocates new arrays and copies each element, so changes to the copy's arrays leave the
        /// source alone; Point is a struct, so points are copied by value.
        /// </summary>
        public Rose( Rose rose )
        {
            Center = new Point();
            StartPoints = new Point[ DirectionCount ];
            EndPoints = new Point[ DirectionCount ];
            Values = new double[ DirectionCount ];
            Center = rose.Center;
            for ( int i = 0; i < DirectionCount; i++ )
            {
                StartPoints[ i ] = rose.StartPoints[ i ];
                EndPoints[ i ] = rose.EndPoints[ i ];
                Values[ i ] = rose.Values[ i ];
            }
        }

        public object Clone()
        {
            return new Rose( this );
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Index order is Up 0, Down 1, Left 2, Right 3, LeftUp 4, UpRight 5, DownLeft 6, RightDown
        /// 7, while the XML runs clockwise from Up. Values are written into the existing array,
        /// which must already have eight slots.
        /// </summary>
        public void ReadXml( XmlReader reader )
        {
            Values[ 0 ] = XmlUtils.ReadDouble( reader, "Up" );
            Values[ 5 ] = XmlUtils.ReadDouble( reader, "UpRight" );
            Values[ 3 ] = XmlUtils.ReadDouble( reader, "Right" );
            Values[ 7 ] = XmlUtils.ReadDouble( reader, "RightDown" );
            Values[ 1 ] = XmlUtils.ReadDouble( reader, "Down" );
            Values[ 6 ] = XmlUtils.ReadDouble( reader, "DownLeft" );
            Values[ 2 ] = XmlUtils.ReadDouble( reader, "Left" );
            Values[ 4 ] = XmlUtils.ReadDouble( reader, "LeftUp" );
        }

        /// <summary>
        /// Writes the same clockwise sequence that ReadXml reads; Center, StartPoints and EndPoints
        /// are not written.
        /// </summary>
        public void WriteXml( XmlWriter writer )
        {
            XmlUtils.Write( writer, Values[ 0 ], "Up" );
            XmlUtils.Write( writer, Values[ 5 ], "UpRight" );
            XmlUtils.Write( writer, Values[ 3 ], "Right" );
            XmlUtils.Write( writer, Values[ 7 ], "RightDown" );
            XmlUtils.Write( writer, Values[ 1 ], "Down" );
            XmlUtils.Write( writer, Values[ 6 ], "DownLeft" );
            XmlUtils.Write( writer, Values[ 2 ], "Left" );
            XmlUtils.Write( writer, Values[ 4 ], "LeftUp" );
        }
    }
}
