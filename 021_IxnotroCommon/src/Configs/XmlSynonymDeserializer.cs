using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace UtilsXml
{
    /// <summary>
    /// XmlSerializer that also reads elements whose names match a member only when letter case is
    /// ignored, as written by older versions of a config class.
    /// </summary>
    public class XmlSynonymDeserializer : XmlSerializer
    {
        public XmlSynonymDeserializer(Type type) : base(type)
        {
            UnknownElement += OnUnknownElement;
        }

        static void OnUnknownElement(object sender, XmlElementEventArgs e)
        {
            var target = e.ObjectBeingDeserialized;
            var prop = target?.GetType().GetProperties()
                .FirstOrDefault(p => p.CanWrite && string.Equals(p.Name, e.Element.LocalName, StringComparison.OrdinalIgnoreCase));
            if (prop == null) return;
            using (var reader = new XmlNodeReader(e.Element))
            {
                var ser = new XmlSynonymDeserializer(prop.PropertyType, new XmlRootAttribute(e.Element.LocalName) { Namespace = e.Element.NamespaceURI });
                prop.SetValue(target, ser.Deserialize(reader));
            }
        }

        XmlSynonymDeserializer(Type type, XmlRootAttribute root) : base(type, root)
        {
            UnknownElement += OnUnknownElement;
        }
    }
}
