using Ixnotro.Common.Types;

namespace Ixnotro.Core.Configs.PlayBack
{
	/// <summary>
	/// Stored settings for a manually entered stream together with a URL pattern.
	/// </summary>
	public class ManualPatternPlaybackConfig : PlaybackConfig
	{
		public StreamTypes StreamType { get; set; }
		public StreamFormates StreamFormat { get; set; }
		public bool IsHardWare { get; set; }
		public string StreamUri { get; set; }
		public string StreamPattern { get; set; }
	}
}
