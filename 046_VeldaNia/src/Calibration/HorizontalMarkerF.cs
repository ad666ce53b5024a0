using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using VeldaNia.Common;

namespace VeldaNia.Calibration
{
    /// <summary>
    /// A horizontal segment on the scene in normalised coordinates together with the real length
    /// it stands for, in metres.
    /// </summary>
    [XmlType( TypeName = "Calibration.HorizontalMarkerF" )]
    public class HorizontalMarkerF : IXmlSerializable
    {
        public LineF Line { get; set; }
        public double Length { get; set; }

        public HorizontalMarkerF()
        {
            Line = new LineF();
            Length = 1.0;
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml( XmlReader reader )
        {
            Line = new LineF();
            XmlUtils.Read( reader, Line, "line" );
            Length = XmlUtils.ReadDouble( reader, "length" );
        }

        public void WriteXml( XmlWriter writer )
        {
            XmlUtils.Write( writer, Line, "line" );
            XmlUtils.Write( writer, Length, "length" );
        }
    }
}
