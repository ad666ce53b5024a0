using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;

namespace Garlebex.NetworkUtilities
{
    public sealed class NetworkBrowser
    {
        [DllImport("Netapi32", SetLastError = true, CharSet = CharSet.Auto)]
        [SuppressUnmanagedCodeSecurity]
        public static extern int NetServerEnum(string serverName, int dwLevel, ref IntPtr pBuf, int dwPrefMaxLen,
                                               out int dwEntriesRead, out int dwTotalEntries, int dwServerType,
                                               string domain, out int dwResumeHandle);

        [DllImport("Netapi32", SetLastError = true), SuppressUnmanagedCodeSecurity]
        public static extern int NetApiBufferFree(IntPtr pBuf);

        public string[] GetNetworkComputers()
        {
            var networkComputers = new List<string>();

            const int MAX_PREFERRED_LENGTH = -1;
            const int SV_TYPE_WORKSTATION = 1;
            const int SV_TYPE_SERVER = 2;
            var buffer = IntPtr.Zero;
            var tmpBuffer = IntPtr.Zero;
            // Used as the stride between consecutive entries in the returned array.
            var sizeofInfo = Marshal.SizeOf(typeof (ServerInfo100));

            try
            {
                // call the NetServerEnum function to retrieve workstations and servers
                int entriesRead;
                int totalEntries;
                int resHandle;
                // Level 100 returns ServerInfo100 entries; MAX_PREFERRED_LENGTH lets the API
                // allocate as much as it needs in one call.
                var ret = NetServerEnum(null, 100, ref buffer, MAX_PREFERRED_LENGTH,
                                        out entriesRead,
                                        out totalEntries, (SV_TYPE_WORKSTATION | SV_TYPE_SERVER),
                                        null,
                                        out resHandle);
                // if the returned with no errors, then process the returned information
                if (0 == ret)
                {
                    // loop through the entries and copy the computer name
                    // into the list that is returned
                    for (var i = 0; i < entriesRead; i++)
                    {
                        // Iterates entriesRead, the number of entries actually read into
                        // the buffer.
                        tmpBuffer = new IntPtr(buffer.ToInt64() + (i*sizeofInfo));
                        var svrInfo = (ServerInfo100) Marshal.PtrToStructure(tmpBuffer, typeof (ServerInfo100));
                        networkComputers.Add(svrInfo.sv100_name);
                    }
                }
            }
            catch (Exception)
            {
                // An exception yields null, whereas an API error code yields an empty array.
                return null;
            }
            finally
            {
                // The API returns a buffer that the caller must free
                // using the NetApiBufferFree API.
                NetApiBufferFree(buffer);
            }

            return networkComputers.ToArray();
        }

        /// <summary>
        /// Layout must match the native level-100 struct: platform id then a pointer to a Unicode
        /// name.
        /// </summary>
        public struct ServerInfo100
        {
            internal int sv100_platform_id;
            [MarshalAs(UnmanagedType.LPWStr)] internal string sv100_name;
        }
    }
}
