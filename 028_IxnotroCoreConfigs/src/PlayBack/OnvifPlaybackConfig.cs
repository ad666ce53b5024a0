/*
 * XML-serialized playback settings for an ONVIF stream: stream type, format and hardware flag,
 * plus the profile and source tokens and the list of stream URIs.
 */
using Ixnotro.Common.Types;

namespace Ixnotro.Core.Configs.PlayBack
{
	[System.Xml.Serialization.XmlType(Namespace = "http://vendor.example/ixnotro/s60development-3.3.8-sp/Core.Config.Xml")]
	public class OnvifPlaybackConfig : PlaybackConfig
	{
		public StreamTypes   StreamType   { get; set; }
		public StreamFormates  StreamFormat { get; set; }
		public bool     IsHardWare   { get; set; }
		public string   ProfileToken { get; set; }
		public string   SourceToken  { get; set; }
		public string[] Uris   { get; set; }
	}
}
