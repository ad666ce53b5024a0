/*
 * Holds the real-time flag and encoding parameters, serialized to XML under a fixed type name.
 */
using System.Xml.Serialization;
using Player.Interfaces;

namespace Ffmpeg
{
    [XmlType(TypeName = "VaGui.Mainflow.Options")]
    public class Options
    {
        public bool realTimeVideo = true;
        public Enums encodingParameters = new Enums {};
    }
}
