using System;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;

namespace VeldaNia.Common
{
    /// <summary>
    /// Reads and writes named child elements in the fixed order the storage classes use.
    /// Numbers use the invariant culture.
    /// </summary>
    public static class XmlUtils
    {
        public static string ReadString( XmlReader reader, string name )
        {
            return reader.ReadElementString( name );
        }

        public static int ReadInt( XmlReader reader, string name )
        {
            return int.Parse( ReadString( reader, name ), CultureInfo.InvariantCulture );
        }

        public static double ReadDouble( XmlReader reader, string name )
        {
            return double.Parse( ReadString( reader, name ), CultureInfo.InvariantCulture );
        }

        public static void Read( XmlReader reader, IXmlSerializable value, string name )
        {
            reader.ReadStartElement( name );
            value.ReadXml( reader );
            reader.ReadEndElement();
        }

        /// <summary>
        /// Replaces the vector's content with count items read from item elements.
        /// </summary>
        public static void Read<T>( XmlReader reader, Vector<T> vector, string name ) where T : IXmlSerializable, ICloneable, new()
        {
            vector.Clear();
            reader.ReadStartElement( name );
            var count = ReadInt( reader, "count" );
            for( int i = 0; i < count; i++ )
            {
                var item = new T();
                Read( reader, item, "item" );
                vector.Add( item );
            }
            reader.ReadEndElement();
        }

        public static void Write( XmlWriter writer, string value, string name )
        {
            writer.WriteElementString( name, value );
        }

        public static void Write( XmlWriter writer, int value, string name )
        {
            writer.WriteElementString( name, value.ToString( CultureInfo.InvariantCulture ) );
        }

        public static void Write( XmlWriter writer, double value, string name )
        {
            writer.WriteElementString( name, value.ToString( "R", CultureInfo.InvariantCulture ) );
        }

        public static void Write( XmlWriter writer, IXmlSerializable value, string name )
        {
            writer.WriteStartElement( name );
            value.WriteXml( writer );
            writer.WriteEndElement();
        }

        public static void Write<T>( XmlWriter writer, Vector<T> vector, string name ) where T : IXmlSerializable, ICloneable, new()
        {
            writer.WriteStartElement( name );
            Write( writer, vector.Length, "count" );
            foreach( var item in vector )
            {
                Write( writer, item, "item" );
            }
            writer.WriteEndElement();
        }
    }
}
