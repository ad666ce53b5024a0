using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using VeldaNia.Common;

namespace VAnalytics.CYVIVIA.Model
{
    /// <summary>
    /// Crossing directions as bit flags: Left 1, Right 2, both 3.
    /// </summary>
    public enum TripwireDirectionType
    {
        None = 0,
        Left = 1,
        Right = 2,
        AllDirections = Left | Right,
        Both = AllDirections
    }

    /// <summary>
    /// A trip wire in normalised coordinates (-1..1, y up) as the engine takes it.
    /// </summary>
    public class TripwireOnvif : IXmlSerializable, ICloneable
    {
        public int id;
        public Guid guid;
        public string name;
        public Vector<PointF> points = new Vector<PointF>();
        public TripwireDirectionType direction = TripwireDirectionType.Both;
        public int doubleCrossingEnable;
        public bool crossingNotification;

        public object Clone()
        {
            var copy = (TripwireOnvif)MemberwiseClone();
            copy.points = new Vector<PointF>( points );
            return copy;
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml( XmlReader reader )
        {
            id = XmlUtils.ReadInt( reader, "id" );
            guid = Guid.Parse( XmlUtils.ReadString( reader, "guid" ) );
            name = XmlUtils.ReadString( reader, "name" );
            direction = (TripwireDirectionType)XmlUtils.ReadInt( reader, "direction" );
            doubleCrossingEnable = XmlUtils.ReadInt( reader, "double_crossing_enable" );
            crossingNotification = XmlUtils.ReadInt( reader, "crossing_notification" ) != 0;
            XmlUtils.Read( reader, points, "points" );
        }

        public void WriteXml( XmlWriter writer )
        {
            XmlUtils.Write( writer, id, "id" );
            XmlUtils.Write( writer, guid.ToString(), "guid" );
            XmlUtils.Write( writer, name, "name" );
            XmlUtils.Write( writer, (int)direction, "direction" );
            XmlUtils.Write( writer, doubleCrossingEnable, "double_crossing_enable" );
            XmlUtils.Write( writer, crossingNotification ? 1 : 0, "crossing_notification" );
            XmlUtils.Write( writer, points, "points" );
        }
    }
}
