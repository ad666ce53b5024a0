/*
 * XML-serialized playback settings for a manually entered stream URI, with stream type, format and
 * hardware flag.
 */
using Ixnotro.Common.Types;

namespace Ixnotro.Core.Configs.PlayBack
{
	[System.Xml.Serialization.XmlType(Namespace = "http://vendor.example/ixnotro/s60development-3.3.8-sp/Core.Config.Xml")]
	public class ManualPlaybackConfig : PlaybackConfig
	{
		public StreamTypes  StreamType   { get; set; }
		public StreamFormates StreamFormat { get; set; }
		public bool   IsHardWare   { get; set; }
		public string StreamUri    { get; set; }
	}
}
