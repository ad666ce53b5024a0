/*
 * An immutable pair of an IP address and an optional host name that describes one device; either
 * value may be null.
 */
using System.Net;

namespace Garlebex.NetworkUtilities
{
    public class NetworkDeviceInfo
    {
        public readonly IPAddress Address;
        public readonly string HostName;

        public NetworkDeviceInfo(IPAddress address, string hostName)
        {
            Address = address;
            HostName = hostName;
        }

        public static NetworkDeviceInfo From(IPAddress address)
        {
            return From(address, null);
        }

        public static NetworkDeviceInfo From(IPAddress address, string hostName)
        {
            return new NetworkDeviceInfo(address, hostName);
        }

        public override string ToString()
        {
            if (Address != null && !string.IsNullOrEmpty(HostName))
            {
                return Address + " (" + HostName + ")";
            }

            if (Address != null)
            {
                return Address.ToString();
            }

            if (!string.IsNullOrEmpty(HostName))
            {
                return HostName;
            }

            return string.Empty;
        }
    }
}
