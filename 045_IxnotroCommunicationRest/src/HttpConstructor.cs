/*
 * Builds HTTP clients with a 10-second timeout and a cap on buffered response size.
 */
using System;
using System.Net.Http;

namespace Ixnotro.Communication.Rest
{
    static class HttpConstructor
    {
        public static HttpClient Create() => new HttpClient
        {
            Timeout = TimeSpan.FromSeconds(10), 
            MaxResponseContentBufferSize = 21474836
        };
    }
}
