/*
 * Holds the parts of a stream address that is built from a pattern: prefix, URI, port, IP address,
 * width, height and channel. Equality and hashing use only IpAddr, Width, Height and Channel. Two
 * instances that differ only in prefix, URI or port therefore count as equal.
 * ManualPatternPlaybackModel passes an instance to PatternUriConstructor.GetUri.
 */
using System;

namespace Ixnotro.Common.Types
{
    public class PatternData
    {
        public string Prefix { get; }
        public string Uri { get; }
        public int Port { get; }
        public string IpAddr { get; }
        public string Width { get; }
        public string Height { get; }
        public string Channel { get; }

        /// <summary>
        /// Hashes only the fields Equals compares, so equal instances
        /// hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return Tuple.Create(IpAddr, Width, Height, Channel).GetHashCode();
        }

        /// <summary>
        /// Equals(m1, m2) resolves to the private PatternData overload, which handles null on
        /// either side; for example, null == null is true, and null == an instance is false.
        /// </summary>
        public static bool operator ==(PatternData m1, PatternData m2)
        {
            return Equals(m1, m2);
        }

        public static bool operator !=(PatternData m1, PatternData m2)
        {
            return !Equals(m1, m2);
        }

        public override bool Equals(object obj)
        {
            return obj is PatternData && Equals(this, (PatternData)obj);
        }

        private static bool Equals(PatternData m1, PatternData m2)
        {
            if (ReferenceEquals(m1, m2))
                return true;


            // The strings compare by value, and a null field equals only another null field.
            return ReferenceEquals(m1, null) ? ReferenceEquals(m2, null) : !ReferenceEquals(m2, null) && (m1.Channel == m2.Channel && m1.Height == m2.Height && m1.Width == m2.Width && m1.IpAddr == m2.IpAddr);
        }

        public PatternData(string pref, string ipAddr, int port, string uri, string width, string height, string channel)
        {
            Prefix = pref;
            IpAddr = ipAddr;
            Port = port;
            Uri = uri;
            Width = width;
            Height = height;
            Channel = channel;
        }
    }
}
