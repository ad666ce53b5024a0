/*
 * Serializable request naming a settings kind for a channel id, along with a Hwnd value stored as
 * a long.
 */
using System;
using System.Runtime.Serialization;

// ReSharper disable once CheckNamespace
namespace Ixnotro.Common.Models
{
    [DataContract(Name = "InfoSettingsRequest")]
    [Serializable]
    public class InfoSettingsRequest
    {
        [DataMember]
        public long Hwnd { get; set; }

        [DataMember]
        public SettingsType Setting { get; set; }
        [DataMember]
        public string ChannelId { get; set; }

        public InfoSettingsRequest() { }

        /// <summary>
        /// Hwnd is left at zero, so callers must set it separately when they need it.
        /// </summary>
        public InfoSettingsRequest(string channelId, SettingsType setting)
        {
            ChannelId = channelId;
            Setting = setting;
        }
    }
}
