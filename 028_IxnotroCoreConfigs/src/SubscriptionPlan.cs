/*
 * XML-serializable plan that holds a recent-events length, which defaults to 0.
 */
using System.Xml.Serialization;

namespace Ixnotro.Core.Configs
{
    [XmlRoot(Namespace = "http://vendor.example/ixnotro/s60development-3.3.8-sp/Core.Config.Xml")]
    public class SubscriptionPlan 
    {
        public SubscriptionPlan()
        {
           
        }

        public int RecentEventsLength { get; set; } = 0;
    }
}
