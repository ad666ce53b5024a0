/*
 * Describes one ONVIF device: its display name and location taken from its scopes, its service
 * URIs, and the endpoint reference used to tell devices apart. Create builds one from a discovered
 * INvtNode.
 */
using System;
using odm.core;
using onvif.utils;
using utils;
using UtilsCommon;
using UtilsDisposables;
using System.Linq;

namespace Ixnotro.Common.Utils.DevicesManagement
{
    public class OnvifNode
    {
        public string Name { get; protected set; }
        public string Location { get; protected set; }
        public Uri[] Uris { get; protected set; }
        /// <summary>
        /// Despite the name, this holds the distinct absolute URI strings of Uris, not bare
        /// addresses; it is an empty array when Uris is null.
        /// </summary>
        public string[] IpAddresses => Uris?.Select(u => u.AbsoluteUri).Distinct().ToArray() ?? new string[0];

        public string EndpointReference { get; protected set; }

        public static OnvifNode Create (INvtNode inode)
        {
            var scopes = inode.identity.scopes.Select(sc => sc.AbsoluteUri, e => Loggers.LoggerEx.Log(e, null, nameof(Create))).ToArray();
            return new OnvifNode()
            {
                Name       = ScopeHelper.GetName(scopes),
                Location   = ScopeHelper.GetLocation(scopes),
                Uris       = inode.identity.uris,
                EndpointReference = inode.identity.endpointReference
            };
        }

        protected OnvifNode()
        {
        }
        /// <summary>
        /// Leaves EndpointReference null, so nodes built this way carry no endpoint identity.
        /// </summary>
        public OnvifNode (Uri[] uris, string name, string location)
        {
            Name = name;
            Location = location;
            Uris = uris;
        }
    }
}
