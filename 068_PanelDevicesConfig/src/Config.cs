/*
 * Defines the XML-serialized shapes of manually added devices. A base class holds identity,
 * display name, credentials and creation time, and four subclasses hold different ways of
 * addressing a stream. The XmlInclude attributes let XmlSerializer write and read a
 * ManualDeviceConfig array whose entries are any of these subclasses. The Password stored here is
 * the encrypted form, produced and read back by the conversions in DevicesEx.
 */
using System;
using System.Xml.Serialization;
using Ixnotro.Common.Ui.Configs;

namespace PanelDevices.Config
{
    [XmlInclude(typeof(PatternUriManualDeviceConfig))]
    [XmlInclude(typeof(PatternUriManualDeviceConfigV2))]
    [XmlInclude(typeof(SimpleUriManualDeviceConfig))]
    [XmlInclude(typeof(OnvifManualDeviceConfig))]
    public class ManualDeviceConfig
    {
            
        public Guid Id { get; set; }

        public string DeviceName { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Starts at DateTime.MinValue, so an entry saved without a creation time reads back with
        /// that value.
        /// </summary>
        public DateTime CreationTime { get; set; } = DateTime.MinValue;
    }

    public class PatternUriManualDeviceConfigV2 : ManualDeviceConfig
    {
        public string Prefix { get; set; }
        public string IpAddr{ get; set; }
        public int Port{ get; set; }
        public string Uri { get; set; }
        public string Width { get; set; }
        public string Height { get; set; }
        public string Channel { get; set; }
    }
    
    public class PatternUriManualDeviceConfig : ManualDeviceConfig
    {
        public string StreamUri { get; set; }

        public string UriPattern { get; set; }
    }

    public class SimpleUriManualDeviceConfig : ManualDeviceConfig
    {
        public string StreamUri { get; set; }
    }
    
    public class OnvifManualDeviceConfig : ManualDeviceConfig
    {
        public string Name { get; set; }
        
        public string[] Uris { get; set; }
    }
}
