/*
 * Models an address paired with a mask and derives the network, broadcast, first host and last
 * host addresses from them by bitwise operations on the address bytes. Parse builds the mask from
 * a prefix length, a dotted mask, a '*' wildcard pattern, or no mask at all. ToAddressRange hands
 * the host span to IPAddressRange. A mask equal to IPAddress.Broadcast marks a single address, and
 * Network, Broadcast, MinAddress and MaxAddress then return Address unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace SellaVel.NetworkAddress
{
	public class IPNetworkAddress
	{
		public IPAddress Address { get; private set; }
		public IPAddress Mask { get; private set; }

		public IPAddress Network
		{
			get
			{
				if (Mask.Equals(IPAddress.Broadcast))
				{
					return Address;
				}
				byte[] addressBytesA = Address.GetAddressBytes();
				byte[] maskBytesA = Mask.GetAddressBytes();
				for (int i = 0; i < addressBytesA.Length; i++)
				{
					addressBytesA[i] &= maskBytesA[i];
				}
				return new IPAddress(addressBytesA);
			}
		}

		public IPAddress MinAddress
		{
			get
			{
				if(Mask.Equals(IPAddress.Broadcast) || Mask.GetAddressBytes().All(b => b == 255))
				{
					return Address;
				}
				// A mask ending in 254 (a /31 or /127) has only two addresses and no reserved network or
				// broadcast address, so both are usable.
				if(Mask.GetAddressBytes().Last() == 254)
				{
					return Network;
				}
				byte[] networkBytes = Network.GetAddressBytes();
				networkBytes[networkBytes.Length - 1] += 1;
				return new IPAddress(networkBytes);
			}
		}

		public IPAddress Broadcast
		{
			get
			{
				if (Mask.Equals(IPAddress.Broadcast))
				{
					return Address;
				}
				byte[] networkBytes = Network.GetAddressBytes();
				byte[] maskBytes = Mask.GetAddressBytes();
				for(int i=0;i<maskBytes.Length;i++)
				{
					networkBytes[i] |= (byte)(maskBytes[i] ^ 255);
				}
				return new IPAddress(networkBytes);
			}
		}

		public IPAddress MaxAddress
		{
			get
			{
				if(Mask.Equals(IPAddress.Broadcast) || Mask.GetAddressBytes().All(b => b == 255))
				{
					return Address;
				}
				if(Mask.GetAddressBytes().Last() == 254)
				{
					return Broadcast;
				}
				byte[] broadcastBytes = Broadcast.GetAddressBytes();
				broadcastBytes[broadcastBytes.Length - 1] -= 1;
				return new IPAddress(broadcastBytes);
			}
		}

		public IPNetworkAddress(IPAddress address, IPAddress mask)
		{
			this.Address = address;
			this.Mask = mask;
		}

		public bool IsSameNetwork(IPAddress ipAddress)
		{
			// Applies this mask to the other address so that both reduce to their network part
			// before comparing.
			IPNetworkAddress n = new IPNetworkAddress(ipAddress, this.Mask);
			return this.Network.Equals(n.Network);
		}

		public static IPNetworkAddress Parse(string ipString)
		{
			string r = ipString;
			string[] range = r.Split('/');
			IPAddress ad, ma;
			if (range.Length == 1 && range[0].Contains("*")) // 192.168.1.* -> Class C
			{
				List<byte> adBytes = new List<byte>();
				List<byte> maskBytes = new List<byte>();
				string[] parts = ipString.Split('.');
				foreach (string part in parts)
				{
					if (part == "*")
					{
						adBytes.Add(0);
						maskBytes.Add(0);
					}
					else
					{
						adBytes.Add(255);
						maskBytes.Add(byte.Parse(part));
					}
				}
				ad = new IPAddress(maskBytes.ToArray());
				ma = new IPAddress(adBytes.ToArray());
			}
			else
			{
				if (range.Length > 2) throw new ArgumentException("ipString");
				ad = IPAddress.Parse(range[0]);
				if (range.Length == 1) // range without mask
				{
					// When no mask is given, any family other than IPv4 or IPv6 is rejected.
					if (ad.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork || ad.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
					{
						ma = IPAddress.Broadcast;
					}
					else
					{
						throw new ArgumentException("ipString");
					}
				}
				else // range[1] may be bitmask
				{
					int bitMaskCount;
					if (int.TryParse(range[1], out bitMaskCount)) // range[1] is bitmask
					{
						//ipv4 = 32 bits ipv6 = 128 bits
						int byteCount = ad.GetAddressBytes().Length;
						if (bitMaskCount > byteCount * 8) throw new ArgumentException("ipString");
						List<byte> mask = new List<byte>();
						// Emits bitMaskCount/8 full bytes, then at most one partial byte, then
						// zero bytes from ceiling(bitMaskCount/8) up to the address length, so the
						// mask matches the address family's size. For /20 on IPv4 this gives 255,
						// 255, 240, 0, which is 255.255.240.0.
						for (int i = bitMaskCount / 8; i > 0; i--)
						{
							mask.Add(255);
						}
						if ((bitMaskCount % 8) > 0)
						{
							//((8 - bitMaskCount % 8)) is zeroes count in remaining byte
							//so we are moving the ones forward (ends with zeroes)
							//ex. 255 << 5 = 11100000
							//ex. 255 << 6 = 11000000
							byte remainingByte = (byte)(255 << ((8 - bitMaskCount % 8)));
							mask.Add(remainingByte);
						}
						for (int i = (int)Math.Ceiling((double)bitMaskCount / 8d); i < byteCount; i++)
						{
							mask.Add(0);
						}
						ma = new IPAddress(mask.ToArray());
					}
					else //actually range[1] is not bitmask, but may be address in "non-bit" mode
					{
						ma = IPAddress.Parse(range[1]);
					}
				}
			}
			return new IPNetworkAddress(ad, ma);
		}

		public IPAddressRange ToAddressRange()
		{
			return new IPAddressRange(MinAddress, MaxAddress);
		}
	}
}
