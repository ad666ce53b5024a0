/*
 * Maps a ResetAnalytics value to its request form, copying Id into id and Time into reset_time.
 */
using Ixnotro.Communication.Common.Types;

namespace Ixnotro.Communication.Models
{
    public static class AnlyticsResetEx
    {
        public static RequestResetAnalytics Convert(this ResetAnalytics self)
        {
            return new RequestResetAnalytics
            {
                id = self.Id,
                reset_time = self.Time,
            };
        }
    }
}
