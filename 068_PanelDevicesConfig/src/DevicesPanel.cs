/*
 * Defines immutable models for manually added devices and the mapping between them and the
 * serializable ManualDeviceConfig types. Reading a stored entry decrypts its password and writing
 * encrypts it, so models always hold the plain password and files the encrypted one. The mapping
 * is not symmetric: a legacy PatternUriManualDeviceConfig is read as a simple-URI model and
 * pattern models are always written as PatternUriManualDeviceConfigV2. A legacy pattern entry
 * therefore becomes a SimpleUriManualDeviceConfig on the next save, losing its UriPattern.
 */
using System;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Types;
using Ixnotro.Common.Utils;

namespace PanelDevices.Config
{
    /// <summary>
    /// Immutable base for the device models; every value is fixed in the constructor.
    /// </summary>
    public abstract class ManualDeviceConfigModel
    {
        public DateTime CreationTime { get; }
        public Guid Id { get; }
        public string DeviceName { get; }
        public string UserName { get; }
        public string Password { get; }
        
        protected ManualDeviceConfigModel(Guid id, DateTime creationTime, string deviceName, string userName, string password)
        {
            CreationTime = creationTime;
            DeviceName = deviceName;
            UserName = userName;
            Password = password;
            Id = id;
        }
    }
    
    public class PatternUriManualDeviceConfigModel : ManualDeviceConfigModel
    {
        /// <summary>
        /// Bundles the prefix, address, port, URI, width, height and channel read from a V2 entry.
        /// </summary>
        public PatternData PatternData { get; }
        public PatternUriManualDeviceConfigModel(
            Guid id, DateTime creationTime, 
            string deviceName, PatternData patternData, 
            string userName, string password) : base(id, creationTime, deviceName, userName, password)
        {
            PatternData = patternData;
        }
    }
    
    public class SimpleUriManualDeviceConfigModel : ManualDeviceConfigModel
    {
        public string StreamUri { get; }

        public SimpleUriManualDeviceConfigModel(
            Guid id, DateTime creationTime, 
            string deviceName, string uri, 
            string userName, string password) : base(id, creationTime, deviceName, userName, password)
        {
            StreamUri = uri;
        }
    }
    
    public class OnvifManualDeviceConfigModel : ManualDeviceConfigModel
    {
        public string Name { get; }
        public string[] Uris { get; }

        public OnvifManualDeviceConfigModel(
            Guid id, DateTime creationTime, 
            string deviceName, string[] uris, 
            string userName, string password) : base(id, creationTime, deviceName, userName, password)
        {
            Uris = uris;
            // Name is always the device name; there is no separate parameter, so a stored
            // OnvifManualDeviceConfig.Name is not read back.
            Name = deviceName;
        }
    }


    internal static class DevicesEx
    {
        /// <summary>
        /// Dispatches on the runtime subtype; the four subclasses derive directly from
        /// ManualDeviceConfig, so at most one test matches. A null or unrecognized entry yields
        /// null, which DevicesPanelEx keeps as a null element of the device array.
        /// </summary>
        internal static ManualDeviceConfigModel Convert(this ManualDeviceConfig dev)
        {
            if (dev is PatternUriManualDeviceConfigV2  patternV2)
            {
                return patternV2.Convert();
            }
            if (dev is PatternUriManualDeviceConfig  pattern)
            {
                return pattern.Convert();
            }
            if (dev is SimpleUriManualDeviceConfig  simple)
            {
                return simple.Convert();
            }
            if (dev is OnvifManualDeviceConfig  onvif)
            {
                return onvif.Convert();
            }
            return null;
        }
        
        /// <summary>
        /// Reverse dispatch over the three model types; null or any other subtype yields null.
        /// </summary>
        internal static ManualDeviceConfig Convert(this ManualDeviceConfigModel dev)
        {
            if (dev is PatternUriManualDeviceConfigModel pattern)
            {
                return pattern.Convert();
            }
            if (dev is SimpleUriManualDeviceConfigModel simple)
            {
                return simple.Convert();
            }
            if (dev is OnvifManualDeviceConfigModel onvif)
            {
                return onvif.Convert();
            }
            return null;
        }

        internal static PatternUriManualDeviceConfigModel Convert(this PatternUriManualDeviceConfigV2 dev)
        {
            // Builds PatternData from the seven V2 fields in the order its constructor takes them.
            var patternData = new PatternData(dev.Prefix, dev.IpAddr, dev.Port, dev.Uri, dev.Width, dev.Height, dev.Channel);
            return new PatternUriManualDeviceConfigModel(
                dev.Id, dev.CreationTime, dev.DeviceName, patternData, dev.UserName, dev.Password.Decrypt());
        }
        
        /// <summary>
        /// Legacy pattern entries map to a simple-URI model: StreamUri is kept and UriPattern is
        /// dropped.
        /// </summary>
        internal static SimpleUriManualDeviceConfigModel Convert(this PatternUriManualDeviceConfig dev)
        {
            return new SimpleUriManualDeviceConfigModel(
                dev.Id, dev.CreationTime, dev.DeviceName, dev.StreamUri, dev.UserName, dev.Password.Decrypt());
        }
        
        internal static SimpleUriManualDeviceConfigModel Convert(this SimpleUriManualDeviceConfig dev)
        {
            return new SimpleUriManualDeviceConfigModel(
                dev.Id, dev.CreationTime, dev.DeviceName, dev.StreamUri, dev.UserName, dev.Password.Decrypt());
        }
        
        internal static OnvifManualDeviceConfigModel Convert(this OnvifManualDeviceConfig dev)
        {
            return new OnvifManualDeviceConfigModel(
                dev.Id, dev.CreationTime, dev.DeviceName, dev.Uris, dev.UserName, dev.Password.Decrypt());
        }
        
        
        /// <summary>
        /// Pattern models are always saved in the V2 shape, with every PatternData field copied
        /// back into a flat property.
        /// </summary>
        internal static PatternUriManualDeviceConfigV2 Convert(this PatternUriManualDeviceConfigModel dev)
        {
            return new PatternUriManualDeviceConfigV2
            {
                Id = dev.Id, 
                CreationTime = dev.CreationTime,
                DeviceName = dev.DeviceName, 
                UserName = dev.UserName, 
                Password = dev.Password.Encrypt(), 
                Channel = dev.PatternData.Channel, 
                Height = dev.PatternData.Height, 
                Width = dev.PatternData.Width, 
                Prefix = dev.PatternData.Prefix, 
                IpAddr = dev.PatternData.IpAddr, 
                Port = dev.PatternData.Port, 
                Uri = dev.PatternData.Uri
            };
        }
        
        internal static SimpleUriManualDeviceConfig Convert(this SimpleUriManualDeviceConfigModel dev)
        {
            return new SimpleUriManualDeviceConfig
            {
                Id = dev.Id, 
                CreationTime = dev.CreationTime,
                DeviceName = dev.DeviceName, 
                StreamUri = dev.StreamUri, 
                UserName = dev.UserName, 
                Password = dev.Password.Encrypt()
            };
        }
        
        /// <summary>
        /// Name is written from the model's Name, which equals DeviceName, so both properties hold
        /// the same value on disk.
        /// </summary>
        internal static OnvifManualDeviceConfig Convert(this OnvifManualDeviceConfigModel dev)
        {
            return new OnvifManualDeviceConfig
            {
                Id = dev.Id, 
                CreationTime = dev.CreationTime,
                DeviceName = dev.DeviceName, 
                Uris = dev.Uris, 
                Name = dev.Name,
                UserName = dev.UserName, 
                Password = dev.Password.Encrypt()
            };
        }
    }
}
