/*
 * Reset request carrying an analytics id and the reset time.
 */
using System;

namespace Ixnotro.Communication.Models
{
    public class RequestResetAnalytics
    {
        public string id { get; set; }

        public DateTime reset_time { get; set; }
    }
}
