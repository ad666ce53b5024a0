/*
 * Reads a manifest element's attributes into update data; the local and remote variants add
 * nothing to the base class. RemoteNews reads a news element's markup, version and importance
 * flag.
 */
using System;
using System.Xml;


namespace Updater
{
    public abstract class Update
    {
        public string Url { get; }
        public string Message { get; }
        public string Version { get; }
        public string Link { get; }
        public int Size { get; }

        protected Update(XmlNode node)
        {
            // The url, version, message and size attributes are required: a missing one throws
            // NullReferenceException and a non-numeric size throws FormatException. Only link may
            // be absent, which leaves it null.
            Url = node.Attributes["url"].Value;
            Version = node.Attributes["version"].Value;
            // The two characters backslash and n in the attribute become real line breaks, so
            // "a\nb" shows as two lines.
            Message = node.Attributes["message"].Value.Replace("\\n", Environment.NewLine);
            Size = Convert.ToInt32(node.Attributes["size"].Value);
            Link = node.Attributes["link"]?.Value;
        }
    }

    public class LocalUpdate : Update
    {
        public LocalUpdate(XmlNode node) : base(node)
        {
        }
    }

    public class RemoteUpdate : Update
    {
        public RemoteUpdate(XmlNode node) : base(node)
        {
        }
    }
    public class RemoteNews
    {
        public string content;
        public string version;
        public bool important;

        public RemoteNews(XmlNode node)
        {
            // InnerXml keeps any child markup as text instead of only the text content.
            content = node.InnerXml;
            version = node.Attributes["version"].Value;
            // Convert.ToBoolean accepts "true" or "false" in any case; any other value, such as
            // "1", throws FormatException.
            important = System.Convert.ToBoolean(node.Attributes["important"].Value);
        }
    }
}
