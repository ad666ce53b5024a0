/*
 * XML-serialized playback settings for a manual pattern stream, holding the pattern pieces
 * (prefix, IP address, port, URI, width, height, channel) as separate fields instead of one
 * pattern string.
 */
using Ixnotro.Common.Types;

namespace Ixnotro.Core.Configs.PlayBack
{
	[System.Xml.Serialization.XmlType(Namespace = "http://vendor.example/ixnotro/s60development-3.3.8-sp/Core.Config.Xml")]
	public class ManualPatternPlaybackConfigv2 : PlaybackConfig
	{
		public StreamTypes StreamType { get; set; }
		public StreamFormates StreamFormat { get; set; }
		public bool IsHardWare { get; set; }
		
		public string Prefix { get; set; }
		public string IpAddr { get; set; }
		public int Port { get; set; }
		public string Uri { get; set; }
		public string Width { get; set; }
		public string Height { get; set; }
		public string Channel { get; set; }
	}
}
