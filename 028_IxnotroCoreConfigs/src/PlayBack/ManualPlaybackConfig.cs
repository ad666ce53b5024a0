using Ixnotro.Common.Types;

namespace Ixnotro.Core.Configs.PlayBack
{
	/// <summary>
	/// Stored settings for a stream given by a single URI.
	/// </summary>
	public class ManualPlaybackConfig : PlaybackConfig
	{
		public StreamTypes  StreamType   { get; set; }
		public StreamFormates StreamFormat { get; set; }
		public bool   IsHardWare   { get; set; }
		public string StreamUri    { get; set; }
	}
}
