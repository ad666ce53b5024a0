/*
 * Pairs a chosen ONVIF profile with the credentials to use with it, both set once by the
 * constructor and read-only afterwards.
 */
using Ixnotro.Common.Types;
using Ixnotro.Common.Utils.DevicesManagement;

namespace PanelDevices.AddOnvifChannelDialog.Models
{
    public class OnvifDeviceInfoModel
    {
        public OnvifDeviceInfoModel(OnvifProfileModel profile, Credentials credentials)
        {
            Profile = profile;
            Credentials = credentials;
        }

        public OnvifProfileModel Profile { get; }
        public Credentials Credentials { get; }
    }
}
