/*
 * Serializable pair of an owner handle and a settings type, both exposed as data-contract members.
 */
using System;
using System.Runtime.Serialization;

namespace Ixnotro.Common.Models
{
    [DataContract,Serializable]
    public class ChannelSettingsModel
    {
        [DataMember]
        public long OwnerHandle { get; set; }
        [DataMember]
        public SettingsType SettingsType { get; set; }
    }
}
