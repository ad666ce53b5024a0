/*
 * Maps a ResetAnalytics value onto a RequestResetAnalytics, copying Id into id and Time into
 * reset_time.
 */
using Ixnotro.Common.Types;
using Ixnotro.Communication.Common.Types;

namespace Ixnotro.Communication.Core.Models
{
	public static class AnlyticsResetEx
	{
		public static RequestResetAnalytics Convert(this ResetAnalytics self)
		{
			return new RequestResetAnalytics
			{
				id = self.Id,
				reset_time = self.Time
			};
		}
	}
}
