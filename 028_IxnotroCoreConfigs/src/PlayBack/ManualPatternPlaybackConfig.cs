/*
 * XML-serialized playback settings for a manual stream given by a URI plus a pattern string, with
 * stream type, format and hardware flag.
 */
using Ixnotro.Common.Types;

namespace Ixnotro.Core.Configs.PlayBack
{
	[System.Xml.Serialization.XmlType(Namespace = "http://vendor.example/ixnotro/s60development-3.3.8-sp/Core.Config.Xml")]
	public class ManualPatternPlaybackConfig : PlaybackConfig
	{
		public StreamTypes StreamType { get; set; }
		public StreamFormates StreamFormat { get; set; }
		public bool IsHardWare { get; set; }
		public string StreamUri { get; set; }
		public string StreamPattern { get; set; }
	}
}
