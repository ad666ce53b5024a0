using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using VeldaNia.Common;

namespace VAnalytics.CYVIVIA.Model
{
    /// <summary>
    /// A closed region in normalised coordinates with the rules checked inside it.
    /// </summary>
    public class RuleRegionOnvif : IXmlSerializable, ICloneable
    {
        public int id;
        public Guid guid;
        public string name;
        public Vector<PointF> points = new Vector<PointF>();
        public Rules rules = new Rules();

        public object Clone()
        {
            var copy = (RuleRegionOnvif)MemberwiseClone();
            copy.points = new Vector<PointF>( points );
            copy.rules = (Rules)rules.Clone();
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
            XmlUtils.Read( reader, points, "points" );
            XmlUtils.Read( reader, rules, "rules" );
        }

        public void WriteXml( XmlWriter writer )
        {
            XmlUtils.Write( writer, id, "id" );
            XmlUtils.Write( writer, guid.ToString(), "guid" );
            XmlUtils.Write( writer, name, "name" );
            XmlUtils.Write( writer, points, "points" );
            XmlUtils.Write( writer, rules, "rules" );
        }
    }

    /// <summary>
    /// Region of interest: the engine analyses only inside this polygon.
    /// </summary>
    public class RoiOnvif : IXmlSerializable
    {
        public Vector<PointF> Points = new Vector<PointF>();

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml( XmlReader reader )
        {
            XmlUtils.Read( reader, Points, "points" );
        }

        public void WriteXml( XmlWriter writer )
        {
            XmlUtils.Write( writer, Points, "points" );
        }
    }
}
