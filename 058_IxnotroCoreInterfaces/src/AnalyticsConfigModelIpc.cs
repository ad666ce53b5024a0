/*
 * Carries one on/off analytics switch across process boundaries.
 */
using System;

namespace Ixnotro.Core.Interfaces
{
    [Serializable]
    public class AnalyticsConfigModelIpc
    {
        public bool EnableAnalytics { get; set; }

        public AnalyticsConfigModelIpc() { }
    }
}
