/*
 * Read-only pair of a platform version and a name, both set once through the constructor without
 * any validation.
 */
using Ixnotro.Common.Types;

namespace Ixnotro.Communication.Common.Types
{
    public class LocationInit
    {
        public VersionPlatform Version { get; }
        public string Name { get; }

        public LocationInit(VersionPlatform version, string name)
        {
            Version = version;
            Name = name;
        }
    }
}
