/*
 * Reads the local ARP table through the Windows IP Helper API and returns the IP address of every
 * row. GetApr calls GetIpNetTable twice. The first call passes no buffer, only to learn the byte
 * size. The second fills a buffer of that size, which is then walked row by row as MIB_IPNETROW
 * structs and freed. Any unexpected return code yields an empty array instead of an exception.
 */
using System;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;

namespace Garlebex.NetworkUtilities
{
    public static class ARPService
    {
        /// <summary>
        /// Win32 code 122, which GetIpNetTable returns when the passed size is too small. On the
        /// sizing call it is the only result that lets the read go on.
        /// </summary>
        private const int ERROR_INSUFFICIENT_BUFFER = 0x7A;
        private const int MAXLEN_PHYSADDR = 8;

        [DllImport("IpHlpApi.dll", EntryPoint="GetIpNetTable")]
        [return: MarshalAs(UnmanagedType.U4)]
        private static extern int GetIpNetTable([In] IntPtr pIpNetTable, [MarshalAs(UnmanagedType.U4)] ref int pdwSize, bool bOrder);

        [DllImport("IpHlpApi.dll", EntryPoint="FreeMibTable", CharSet=CharSet.Auto, SetLastError=true)]
        internal static extern int FreeMibTable([In] IntPtr plpNetTable);

        /// <summary>
        ///  Retrieves ARP table. This will reopen the ARP table each time it is called.
        /// </summary>
        /// <remarks>This is not thread safe.</remarks>
        public static IPAddress[] GetApr()
        {
            var bytesNeeded = 0;

            // call first time to get count of ARP entries
            var res = GetIpNetTable(IntPtr.Zero, ref bytesNeeded, false);
            if (res != ERROR_INSUFFICIENT_BUFFER)
            {
                return new IPAddress[0];
            }
            
            var buffer = IntPtr.Zero;

            try
            {
                buffer = Marshal.AllocCoTaskMem(bytesNeeded);

                // call second time to fill ARP table
                res = GetIpNetTable(buffer, ref bytesNeeded, false);

                // Any nonzero code gives an empty array. This includes a second size error if the
                // table grew between the two calls.
                if (res != 0)
                {
                    return new IPAddress[0];
                }

                var rowCount = Marshal.ReadInt32(buffer);
                // The buffer starts with a 4-byte row count followed by the rows. Each
                // MIB_IPNETROW is 24 bytes (4+4+8+4+4), so row 2 starts at buffer + 4 + 2*24 = 52.
                var rowPtr = new IntPtr(buffer.ToInt64() + Marshal.SizeOf(typeof (int)));
                var rows = new MIB_IPNETROW[rowCount];

                for (var i = 0; i < rowCount; i++)
                {
                    rows[i] = (MIB_IPNETROW) Marshal.PtrToStructure(new IntPtr(rowPtr.ToInt64() + (i*Marshal.SizeOf(typeof (MIB_IPNETROW)))), typeof (MIB_IPNETROW));
                }

                // dwAddr holds the address in network byte order. On a little-endian host GetBytes
                // returns the octets in that stored order, which is the order IPAddress expects.
                return rows.Select(it => new IPAddress(System.BitConverter.GetBytes(it.dwAddr))).ToArray();
            }
            finally
            {
                // If AllocCoTaskMem throws, buffer is still IntPtr.Zero, which FreeCoTaskMem
                // ignores.
                Marshal.FreeCoTaskMem(buffer);
            }
        }
        
        /// <summary>
        /// Represents a row of the ARP table. This struct is generated late binding
        /// from the GetIpNetTable unmanaged function.
        /// </summary>
        private struct MIB_IPNETROW
        {
            [MarshalAs(UnmanagedType.U4)] public int dwIndex;
            [MarshalAs(UnmanagedType.U4)] public int dwPhysAddrLen;
            [MarshalAs(UnmanagedType.U1)] public byte mac0;
            [MarshalAs(UnmanagedType.U1)] public byte mac1;
            [MarshalAs(UnmanagedType.U1)] public byte mac2;
            [MarshalAs(UnmanagedType.U1)] public byte mac3;
            [MarshalAs(UnmanagedType.U1)] public byte mac4;
            [MarshalAs(UnmanagedType.U1)] public byte mac5;
            [MarshalAs(UnmanagedType.U1)] public byte mac6;
            [MarshalAs(UnmanagedType.U1)] public byte mac7;
            [MarshalAs(UnmanagedType.U4)] public int dwAddr;
            [MarshalAs(UnmanagedType.U4)] public int dwType;
        }
    }
}
