/*
 * Looks up the NetBIOS name of one host by sending a fixed UDP query to port 137 and reading the
 * name from the reply. GetName waits at most one second for an answer. A timeout or other receive
 * error is traced and yields null, as does a reply shorter than 90 bytes.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Garlebex.NetworkUtilities
{
    public static class NetBiosHelper
    {
        /// <summary>
        /// Sent unchanged for every lookup. GetName reads the name from a fixed offset of the
        /// reply.
        /// </summary>
        private static readonly byte[] NameRequest = new byte[]{
            // NetBIOS Header
            0x80, 0x94, // Transaction ID 32916 (not critical for this application)

            0x00, 0x00, // Opcode/flags
            0x00, 0x01, // 1 question

            0x00, 0x00, // answers (0)
            0x00, 0x00, // authority PRs (0)
            0x00, 0x00, // additional PRs (0)

            // Question Entry Below
            0x20, // Indicates 'compressed' query name

            // Name: CKAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA (encoded)
            0x43, 0x4B, 0x41, 0x41, 0x41, 0x41, 0x41, 0x41, 0x41, 0x41,
            0x41, 0x41, 0x41, 0x41, 0x41, 0x41, 0x41, 0x41, 0x41, 0x41,
            0x41, 0x41, 0x41, 0x41, 0x41, 0x41, 0x41, 0x41, 0x41, 0x41,
            0x41, 0x41,

            0x00, // Null terminator
            0x00, 0x21, // Query Type (NBSTAT)
            0x00, 0x01, // Query Class (INET)
        };

        public static string GetName(IPAddress address)
        {
            if (address == null)
            {
                throw new ArgumentNullException("address");
            }

            const int TimeoutMilliseconds = 1000;
            const int NetBiosNamePort = 137;
            const int BufferSize = 1024;

            const int ServerNameOffset = 57;
            const int ServerNameLength = 16;
            var buf = new byte[BufferSize];           
            // Each call gets its own socket, bound to any local interface and an OS-chosen port,
            // so concurrent calls share no state.
            using (var client = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, TimeoutMilliseconds);
                
                EndPoint remoteEndpoint = new IPEndPoint(address, NetBiosNamePort);
                var localEndpoint = new IPEndPoint(IPAddress.Any, 0);

                client.Bind(localEndpoint);

                // SendTo sits outside the try, so a send failure propagates as a SocketException
                // instead of returning null.
                client.SendTo(NameRequest, remoteEndpoint);
                try
                {
                    var receivedBytes = client.ReceiveFrom(buf, ref remoteEndpoint);
                    if (receivedBytes < 90)
                    {
                        return null;
                    }

                    // Takes the 16 bytes at offset 57 as ASCII and strips NUL and whitespace
                    // padding. For example, "HOST" padded with spaces becomes "HOST".
                    return new ASCIIEncoding().GetString(buf, ServerNameOffset, ServerNameLength).Trim('\0').Trim();
                }
                catch (SocketException)
                {
                    Trace.TraceError(string.Format("The device identified by {0} could not be identified by a NetBios name", address));
                }
            }
            return null;
        }
    }
}
