/*
 * Converts between the serialized config, whose modules sit inside a nested Config object, and the
 * immutable VAnalyticsConfigModel used for comparison. Convert on the serialized form reads the
 * modules through GetValid and copies every module and value into model objects, while Convert on
 * the model rebuilds the serialized form through Create. Null module or value arrays stay null in
 * both directions rather than becoming empty.
 */
namespace VAnalytics.Config
{
    using System.Linq;
    using System.Xml.Serialization;

    using UtilsCommon;

    public class VAnalyticsConfig
    {
        public Config Conf0 { get; set; }

        /// <summary>
        /// Reads Conf0 without a null check, so Convert throws NullReferenceException if Conf0 is
        /// unset.
        /// </summary>
        internal static Config GetValid(VAnalyticsConfig conf) => conf.Conf0;

        /// <summary>
        /// Wraps the given array as is, without copying; DefaultConfig passes an empty array.
        /// </summary>
        public static VAnalyticsConfig Create(PresetMergeModule[] mergeModules) =>
            new VAnalyticsConfig
            {
                Conf0 = new Config
                {
                    MergeModules = mergeModules
                }
            };

        public class Config
        {
            public PresetMergeModule[] MergeModules { get; set; }
        }
    }

    public class VAnalyticsConfigModel
    {
        public static bool operator ==(VAnalyticsConfigModel m1, VAnalyticsConfigModel m2) => Equals(m1, m2);

        public static bool operator !=(VAnalyticsConfigModel m1, VAnalyticsConfigModel m2) => !Equals(m1, m2);

        public override bool Equals(object obj) =>
            obj is VAnalyticsConfigModel && Equals(this, (VAnalyticsConfigModel)obj);

        /// <summary>
        /// Hashes the module names in order, so equal models built from different arrays hash alike.
        /// </summary>
        public override int GetHashCode() =>
            (MergeModules ?? new PresetMergeModuleModel[0]).Aggregate(17, (h, i) => unchecked(h * 31 + (i?.Name?.GetHashCode() ?? 0)));

        private static bool Equals(VAnalyticsConfigModel m1, VAnalyticsConfigModel m2)
        {
            if (ReferenceEquals(m1, m2))
            {
                return true;
            }

            if (ReferenceEquals(m1, null))
            {
                return false;
            }

            if (ReferenceEquals(m2, null))
            {
                return false;
            }

            // Modules match when their names match and their value arrays match element by element
            // through PresetValueModel's value equality.
            return m1.MergeModules.ArrayEquals(
                m2.MergeModules,
                (i1, i2) => i1.Name == i2.Name && i1.Values.ArrayEquals(i2.Values, (v1, v2) => v1 == v2));
        }

        /// <summary>
        /// The protected setter lets only this class and subclasses replace the array; the manager
        /// builds new models instead of editing an existing one.
        /// </summary>
        public PresetMergeModuleModel[] MergeModules { get; protected set; }

        public VAnalyticsConfigModel(PresetMergeModuleModel[] mergeModules)
        {
            MergeModules = mergeModules;
        }
    }

    internal static class CoreConfigEx
    {
        internal static VAnalyticsConfigModel Convert(this VAnalyticsConfig dev)
        {
            var m = VAnalyticsConfig.GetValid(dev);
            // Each module and value is copied into a fresh model object, so later edits to the
            // deserialized objects do not reach the model.
            return new VAnalyticsConfigModel(
                m.MergeModules?.Select(i => new PresetMergeModuleModel(i.Name,
                                               i.Values?.Select(v => new PresetValueModel(v.Name, v.Value)).ToArray()))
                    .ToArray());
        }

        internal static VAnalyticsConfig Convert(this VAnalyticsConfigModel dev) =>
            VAnalyticsConfig.Create(
                dev.MergeModules?.Select(i => new PresetMergeModule
                                                   {
                                                       Name = i.Name,
                                                       Values = i.Values?.Select(
                                                           v => new PresetValue { Name = v.Name, Value = v.Value }).ToArray()
                                                   }).ToArray());
    }
}
