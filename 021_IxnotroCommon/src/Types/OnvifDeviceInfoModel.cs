/*
 * Immutable pairing of an ONVIF profile with the credentials for it, both fixed at construction.
 */
using DiscoveryManagerContract;

namespace Ixnotro.Common.Types
{
    public class OnvifDeviceInfoModel
    {
        public IOnvifProfileModel Profile { get; }
        public Credentials Credentials { get; }
        public OnvifDeviceInfoModel(IOnvifProfileModel profile, Credentials credentials)
        {
            Profile = profile;
            Credentials = credentials;
        }
    }
}
