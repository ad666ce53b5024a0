/*
 * Holds one brand's fixed settings in a string-keyed map and its brand-specific processors in a
 * map keyed by type. The constructor fills both once, and callers read settings through
 * ResourceDictionary or fetch a processor with GetSpecificInstance.
 */
using System.Collections.Generic;
using System.Linq;
using BrandContract;

using UtilsCommon;

namespace ServiceResources {
    public class ServiceResources : IServiceResources {
        public ServiceResources() {
            // The same id is built into UpgradePostfix, giving "brand=27" in its query.
            var brandId = 27;
            this._resourcesMap = new Dictionary<string, object> {
                {"BrandId", brandId},
                {"BrandName", "Brightlane"},
                {"CloudBaseUri", "https://cloud.brightlane.example/"},
                {"ServerBaseUri", "https://brightlane.example/"},
                {"ActivateUri", "https://activation.example/activate/light"},
                {"ConfigDirName", "Brightlane"},
                {"UpgradePostfix", $"autoupdate_light.xml?brand={brandId}"},
                {"OpenLocationsBaseUri", "https://brightlane.example/locations"},
                {"NoSignalTimeout", 5}
            };
            // ToDictionary throws if two defaults report the same SpecificType.
            this._brandSpecifics = DefaultProcessors.GetDefaults().ToDictionary(i => i.SpecificType, i => i);
        }

        /// <summary>
        /// Casting through object lets any T compile, so the type is only checked at run time.
        /// </summary>
        public T GetSpecificInstance<T>() => (T)(object)CommonEx.Get(this._brandSpecifics, typeof(T), null);

        private readonly Dictionary<string, object> _resourcesMap;
        /// <summary>
        /// Values are boxed objects: BrandId and NoSignalTimeout come back as int.
        /// </summary>
        public IReadOnlyDictionary<string, object> ResourceDictionary => this._resourcesMap;
        private readonly Dictionary<System.Type, IBrandSpecific> _brandSpecifics;
    }
}
