/*
 * An XmlTextReader that carries a format version fixed at construction and resolves no external
 * resources.
 */
using System.IO;
using System.Xml;

namespace VeldaNia.Model
{
    public class VersionedXmlTextReader : XmlTextReader, IVersioned
    {
        private int _version;

        public int Version { get { return _version; } }

        public VersionedXmlTextReader( TextReader textReader, int version )
            : base( textReader )
        {
            XmlResolver = null;
            _version = version;
        }
    }
}
