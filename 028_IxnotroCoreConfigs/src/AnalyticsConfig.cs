/*
 * Holds the analytics on/off flag in two forms. AnalyticsConfig is the mutable shape that
 * XmlSerializer reads and writes. AnalyticsConfigModel is the immutable value the rest of the code
 * passes around. AnalyticsConfigEx copies the flag between the two in either direction.
 */
using System.Xml.Serialization;

namespace Ixnotro.Core.Configs
{
    [XmlRoot(Namespace = "http://vendor.example/ixnotro/s60development-3.3.8-sp/Core.Config.Xml")]
    public class AnalyticsConfig
    {
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create the instance before
        /// it sets any properties.
        /// </summary>
        public AnalyticsConfig()
        {
           
        }

        public bool EnableAnalytics { get; set; }
    }

    public class AnalyticsConfigModel 
    {
        public bool EnableAnalytics { get; }

        public AnalyticsConfigModel(bool enableAnalytics)
        {
            EnableAnalytics = enableAnalytics;
        }

        #region == and !=
        /// <summary>
        /// Routes to the typed static Equals below, so two null references compare equal and a null
        /// compared with an instance is unequal.
        /// </summary>
        public static bool operator ==(AnalyticsConfigModel m1, AnalyticsConfigModel m2)
        {
            return Equals(m1, m2);
        }
        public static bool operator !=(AnalyticsConfigModel m1, AnalyticsConfigModel m2)
        {
            return !Equals(m1, m2);
        }
        #endregion== and !=

        public override bool Equals(object obj)
        {
            return obj is AnalyticsConfigModel model && Equals(this, model);
        }

        /// <summary>
        /// Hashes only the flag, which is the one field Equals compares, so equal models always
        /// hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return EnableAnalytics.GetHashCode();
        }

        private static bool Equals(AnalyticsConfigModel m1, AnalyticsConfigModel m2)
        {
            if (ReferenceEquals(m1, m2))
            {
                return true;
            }

            if (m1 is null)
            {
                return false;
            }

            if (m2 is null)
            {
                return false;
            }

            return m1.EnableAnalytics == m2.EnableAnalytics;
        }

    }


    internal static class AnalyticsConfigEx
    {
        internal static AnalyticsConfigModel Convert(this AnalyticsConfig dev)
        {
            return new AnalyticsConfigModel(dev.EnableAnalytics);
        }

        internal static AnalyticsConfig Convert(this AnalyticsConfigModel dev)
        {
            return new AnalyticsConfig
            {
                EnableAnalytics = dev.EnableAnalytics
            };
        }


    }
}
