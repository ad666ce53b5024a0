/*
 * Copies a device's MediaUri response into the contract's IMediaUri shape, keeping its validity
 * flags and timeout.
 */
using DiscoveryManagerContract;
using onvif.services;
using System;

namespace DiscoveryManager
{
    public class OnvifMediaUri : IMediaUri
    {
        public string Uri { get; }

        public bool InvalidAfterConnect { get; }

        public bool InvalidAfterReboot { get; }

        public TimeSpan Timeout { get; }

        public OnvifMediaUri(MediaUri muri)
        {
            this.Uri = muri?.uri;
            this.InvalidAfterConnect = muri.invalidAfterConnect;
            this.InvalidAfterReboot = muri.invalidAfterReboot;
            // The explicit cast converts the response's timeout value to TimeSpan.
            this.Timeout = (TimeSpan)muri.timeout;
        }
    }
}
