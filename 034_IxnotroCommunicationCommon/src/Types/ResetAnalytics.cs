/*
 * Pairs an identifier with a point in time; both are fixed at construction and exposed read-only.
 */
using System;

namespace Ixnotro.Communication.Common.Types
{
    public class ResetAnalytics
    {
        public string Id { get; }
        public DateTime Time { get; }

        public ResetAnalytics(string id, DateTime time)
        {
            Id = id;
            Time = time;
        }
    }

}
