using System;
using System.IO;

namespace Ixnotro.Tests.Foundation
{
    internal static class TestDirs
    {
        public static string New()
        {
            var dir = Path.Combine(Path.GetTempPath(), "ixnotro-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static int FreePort()
        {
            var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            l.Start();
            var port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }
    }
}
