/*
 * Represents a discovered ONVIF device as an IOnvifNode. It is built either from a discovery node,
 * whose scope URIs supply the name and location, or directly from URIs, a name and a location.
 */
using DiscoveryManagerContract;
using odm.core;
using System;
using System.Linq;
using onvif.utils;

namespace DiscoveryManager
{
    public class OnvifNode : IOnvifNode
    {
        public string Name { get; protected set; }
        public string Location { get; protected set; }
        public Uri[] Uris { get; protected set; }
        /// <summary>
        /// Yields the distinct absolute URIs of Uris, not bare addresses; two identical service
        /// URIs give one entry, and null Uris gives an empty array.
        /// </summary>
        public string[] IpAddresses => 
          Uris?.Select(u => u.AbsoluteUri).Distinct().ToArray() ?? new string[0];
        public string EndpointReference { get; protected set; }

        public static OnvifNode Create(INvtNode inode)
        {
            var scopes = SafeEx.Select(inode.identity.scopes, sc => sc.AbsoluteUri, e => e.LogConsole()).ToArray();
            return new OnvifNode
            {
                Name = ScopeHelper.GetName(scopes),
                Location = ScopeHelper.GetLocation(scopes),
                Uris = inode.identity.uris,
                EndpointReference = inode.identity.endpointReference
            };
        }

        protected OnvifNode() { }

        public OnvifNode(Uri[] uris, string name, string location)
        {
            Name = name;
            Location = location;
            Uris = uris;
        }
    }
}
