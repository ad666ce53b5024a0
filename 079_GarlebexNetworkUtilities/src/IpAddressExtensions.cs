using System;
using System.Collections.Generic;
using System.Net;
using SellaVel.NetworkAddress;

namespace Garlebex.NetworkUtilities
{
    public static class IpAddressExtensions
    {
        public static IEnumerable<IPAddress> ToEnumerable(this IPAddressRange range)
        {
            var @from = range.MinAddress.ToLong();
            var to = range.MaxAddress.ToLong();

            // The counter is a long so the loop can end when the range reaches 255.255.255.255. A
            // uint counter would wrap to 0 and never pass the upper bound.
            for (long it = @from; it <= to; it++)
            {
                yield return FromLong((uint)it);
            }
        }

        public static IPAddress FromLong(uint ipAddress)
        {
            var addrBytes = BitConverter.GetBytes(ipAddress);
            if (BitConverter.IsLittleEndian)
            {
                // to convert from host byte order to network byte order
                Array.Reverse(addrBytes);
            }
            return new IPAddress(addrBytes);
        }

        public static uint ToLong(this IPAddress ipAddress)
        {
            if (ipAddress == null)
            {
                throw new ArgumentNullException("ipAddress");
            }
            // Only IPv4 fits in 32 bits, so other families throw. Because ToEnumerable is lazy,
            // this check runs there only when enumeration starts.
            if (ipAddress.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
            {
                throw new ArgumentException("ipAddress");
            }

            var addrBytes = ipAddress.GetAddressBytes();
            if (BitConverter.IsLittleEndian)
            {
                // to convert from host byte order to network byte order
                Array.Reverse(addrBytes);
            }
            return BitConverter.ToUInt32(addrBytes, 0);
        }
    }
}
