using System;

namespace Garlebex.NetworkUtilities
{
    public static class UriExtensions
    {
        /// <summary>
        /// Return port of URI or default if port don't set 
        /// </summary>
        /// <param name="uri"></param>
        public static int GetPortOrDefault(this Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }
            var port = uri.Port;
            if (port == -1)
            {
                // Only rtsp (554) and mms (1755) get defaults; other schemes with no port keep -1.
                if (uri.Scheme == "rtsp")
                    port = 554;
                else if (uri.Scheme == "mms")
                    port = 1755;
            }

            return port;
        }

        /// <summary>
        /// Check if URI is RTSP
        /// </summary>
        /// <param name="uri"></param>
        public static bool IsRtsp(this Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }

            try
            {
                return (uri.Scheme ?? "").Equals("rtsp", StringComparison.InvariantCultureIgnoreCase);
            }
            catch
            {}

            return false;
        }

        /// <summary>
        /// Odredjuje da li je http URI
        /// </summary>
        /// <param name="uri">Uri for checking</param>
        public static bool IsHttp(this Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }

            return (uri.Scheme ?? "").Equals("http", StringComparison.InvariantCultureIgnoreCase);

        }
    }
}
