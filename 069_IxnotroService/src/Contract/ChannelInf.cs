/*
 * Holds a channel's string identifier and creation time as settable properties.
 */
using System;

namespace Ixnotro.Service.Contract
{
    public class ChannelInf
    {
        public string Id { set; get; }
        public DateTime CreationTime { set; get; }
    }
}
