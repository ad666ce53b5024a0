/*
 * Key strings for entries in a resource dictionary such as IServiceResources.ResourceDictionary;
 * ServiceResourceLoader reads the ConfigDirName entry.
 */
namespace BrandContract
{
    public static class ResourceNames
    {
        //Пример. Идентификатор бренда
        public const string BrandId = "BrandId";
        /// <summary>
        /// nameof yields the identifier itself, so each key equals its constant's name, just as the
        /// literal BrandId and ConfigDirName values do.
        /// </summary>
        public const string BrandName = nameof(BrandName);
        public const string CloudBaseUri = nameof(CloudBaseUri);
        public const string ServerBaseUri = nameof(ServerBaseUri);
        public const string ActivateUri = nameof(ActivateUri);
        public const string ConfigDirName = "ConfigDirName";
        public const string UpgradePostfix = nameof(UpgradePostfix);
        public const string OpenLocationsBaseUri = nameof(OpenLocationsBaseUri);
        public const string IsDemo = nameof(IsDemo);
        public const string NoSignalTimeout = nameof(NoSignalTimeout);
    }

}
