/*
 * Represents an inclusive span of addresses of one family and tests whether an address falls
 * inside it, ordering addresses by their bytes. Parse accepts either a "first-last" pair or any
 * form that IPNetworkAddress.Parse takes, using that network's first and last host addresses as
 * the bounds.
 */
using System;
using System.Net;

namespace SellaVel.NetworkAddress {
	public class IPAddressRange {
		public IPAddress MinAddress { get; private set; }

		public IPAddress MaxAddress { get; private set; }

		public IPAddressRange(IPAddress min, IPAddress max) {
			if (min.AddressFamily != max.AddressFamily) throw new ArgumentException("'min' and 'max' must be of the same address family");
			if (Compare(min, max) > 0) throw new ArgumentException("'min' must be lesser or equal to 'max'");
			MinAddress = min;
			MaxAddress = max;
		}

		public bool IsIn(IPAddress address) {
			if (address.AddressFamily != MinAddress.AddressFamily) return false;
			// Both bounds are inclusive, so an address equal to MinAddress or MaxAddress counts as
			// inside.
			return Compare(MinAddress, address) <= 0 && Compare(MaxAddress, address) >= 0;
		}

		/// <summary>
		/// Compares byte by byte from the most significant byte, which for equal-length
		/// network-order arrays matches numeric order. Callers check that both addresses share a
		/// family so the lengths agree.
		/// </summary>
		private static int Compare(IPAddress a, IPAddress b) {
			byte[] c_a = a.GetAddressBytes();
			byte[] c_b = b.GetAddressBytes();

			for (int i = 0; i < c_a.Length; i++) {
				if (c_a[i] > c_b[i]) return 1;
				if (c_a[i] < c_b[i]) return -1;
			}

			return 0;
		}

		public static IPAddressRange Parse(string range) {
			if (range.Contains("-")) // 192.168.1.100-192.168.1.200
			{
				string[] ips = range.Split('-');
				if (ips.Length != 2) throw new ArgumentException("range");

				IPAddress min = IPAddress.Parse(ips[0]);
				IPAddress max = IPAddress.Parse(ips[1]);
				if (Compare(min, max) > 0) throw new ArgumentException("range");
				return new IPAddressRange(min, max);
			}
			else // 192.168.1.1/24
			{
				IPNetworkAddress n = IPNetworkAddress.Parse(range);
				return new IPAddressRange(n.MinAddress, n.MaxAddress);
			}
		}
	}
}
