using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using VeldaNia.Calibration;
using VeldaNia.Common;

namespace VAnalytics.CYVIVIA.Model
{
    /// <summary>
    /// The scene model the analytics engine takes as XML: region of interest, calibration, trip
    /// wires and rule regions, all in normalised coordinates (-1..1, y up).
    /// </summary>
    public class ModelOnvif : IXmlSerializable
    {
        /// <summary>
        /// Frame width over height.
        /// </summary>
        public double Ratio = 1;
        public CalibrationTypes CalibrationType = CalibrationTypes.Horisontal;
        public CalibrationParameters CalibrationParameters = new CalibrationParameters();
        public HorizontalMarkerF HorizontalMarker = new HorizontalMarkerF();
        public RoiOnvif Roi = new RoiOnvif();
        public Vector<TripwireOnvif> tripwires = new Vector<TripwireOnvif>();
        public Vector<RuleRegionOnvif> ruleRegions = new Vector<RuleRegionOnvif>();

        /// <summary>
        /// A default model has the whole frame as region of interest; otherwise the region of
        /// interest starts empty, as for reading.
        /// </summary>
        public ModelOnvif( bool createDefault )
        {
            if( !createDefault ) return;
            Roi.Points.Add( new PointF( -1, 1 ) );
            Roi.Points.Add( new PointF( 1, 1 ) );
            Roi.Points.Add( new PointF( 1, -1 ) );
            Roi.Points.Add( new PointF( -1, -1 ) );
        }

        /// <summary>
        /// The same model in pixels of a screen of the given size.
        /// </summary>
        public Model ToModel( System.Drawing.Size screenSize )
        {
            return new Model( this, screenSize );
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml( XmlReader reader )
        {
            reader.ReadStartElement( "model" );
            Ratio = XmlUtils.ReadDouble( reader, "ratio" );
            CalibrationType = (CalibrationTypes)XmlUtils.ReadInt( reader, "calibration_type" );
            XmlUtils.Read( reader, CalibrationParameters, "calibration_parameters" );
            XmlUtils.Read( reader, HorizontalMarker, "horizontal_marker" );
            XmlUtils.Read( reader, Roi, "roi" );
            XmlUtils.Read( reader, tripwires, "tripwires" );
            XmlUtils.Read( reader, ruleRegions, "rule_regions" );
            reader.ReadEndElement();
        }

        public void WriteXml( XmlWriter writer )
        {
            writer.WriteStartElement( "model" );
            XmlUtils.Write( writer, Ratio, "ratio" );
            XmlUtils.Write( writer, (int)CalibrationType, "calibration_type" );
            XmlUtils.Write( writer, CalibrationParameters, "calibration_parameters" );
            XmlUtils.Write( writer, HorizontalMarker, "horizontal_marker" );
            XmlUtils.Write( writer, Roi, "roi" );
            XmlUtils.Write( writer, tripwires, "tripwires" );
            XmlUtils.Write( writer, ruleRegions, "rule_regions" );
            writer.WriteEndElement();
        }

        public static ModelOnvif LoadFromString( string xml )
        {
            var model = new ModelOnvif( false );
            using( var stringReader = new StringReader( xml ) )
            {
                using( var xmlReader = new XmlTextReader( stringReader ) )
                {
                    xmlReader.XmlResolver = null;
                    xmlReader.Read();
                    model.ReadXml( xmlReader );
                }
            }
            return model;
        }

        public override string ToString()
        {
            using( MemoryStream ms = new MemoryStream() )
            {
                using( XmlTextWriter tw = new XmlTextWriter( ms, Encoding.UTF8 ) )
                {
                    tw.Formatting = Formatting.Indented;
                    tw.WriteStartDocument();
                    WriteXml( tw );
                    tw.Flush();
                    ms.Position = 0;
                    StreamReader sr = new StreamReader( ms, Encoding.UTF8 );
                    return sr.ReadToEnd();
                }
            }
        }
    }
}
