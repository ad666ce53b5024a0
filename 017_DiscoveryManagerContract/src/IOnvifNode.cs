/*
 * Read-only description of a discovered node: name, location, addresses, service URIs, endpoint
 * reference.
 */
namespace DiscoveryManagerContract
{
    using System;

    public interface IOnvifNode
    {
        string Name { get; }

        string Location { get; }

        Uri[] Uris { get; }

        string[] IpAddresses { get; }

        string EndpointReference { get; }
    }
}
