/*
 * Persists the device panel's manual devices and remembered IP addresses through a generic
 * ConfigManager, following the same pattern as the UI layout manager. The serializable
 * DevicesPanelConfig and the immutable DevicesPanelConfigModel are mapped by DevicesPanelEx, which
 * uses DevicesEx for devices and IpAddressConfigEx for addresses. Every mutation is queued on one
 * static EventLoopScheduler and loads the file, builds a new model and saves the whole config, so
 * calls apply in order without overwriting each other. Changes are published as previous/current
 * model pairs.
 */
using System;
using System.Linq;
using System.Net;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Ui.Configs;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace PanelDevices.Config
{
    public class IpAddressConfig
    {
        /// <summary>
        /// Raw bytes from IPAddress.GetAddressBytes: 4 for IPv4, 16 for IPv6.
        /// </summary>
        public byte[] Ip { get; set; }
        public string Name { get; set; }
    }
    
    public class IpAddressModel
    {
        public IPAddress IpAddress { get; }
        public string Name { get; }
        public IpAddressModel(IPAddress ipAddress, string name)
        {
            Name = name;
            IpAddress = ipAddress;
        }
    }

    public static class IpAddressConfigEx
    {
        public static IpAddressConfig Convert(this IpAddressModel dev)
        {
            return new IpAddressConfig
            {
                Ip = dev.IpAddress.GetAddressBytes(), 
                Name = dev.Name
            };
        }
        
        public static IpAddressModel Convert(this IpAddressConfig dev)
        {
            // The IPAddress constructor throws on a null array or on a length other than 4 or 16,
            // so a malformed stored entry makes the whole conversion fail.
            return new IpAddressModel(new IPAddress(dev.Ip), dev.Name);
        }
    }
    
    public class DevicesPanelConfig
    {
        public Config Conf0 { get; set; }

        /// <summary>
        /// Returns Conf0 as it is; unlike the UI manager, nothing here replaces a null Conf0.
        /// </summary>
        internal static Config GetValid(DevicesPanelConfig conf)
        {
            return conf.Conf0;
        }
        
        public static DevicesPanelConfig Create(ManualDeviceConfig[] manualDevices, IpAddressConfig[] storedAddresses)   
        {
            return new DevicesPanelConfig
            {
                Conf0 = new Config
                {
                    ManualDevices = manualDevices,
                    StoredAddresses = storedAddresses
                }
            };
        }
        
        public class Config
        {
            public ManualDeviceConfig[] ManualDevices { get; set; }
            public IpAddressConfig[] StoredAddresses { get; set; }
        }
    }
    
    public class DevicesPanelConfigModel
    {
        public ManualDeviceConfigModel[] ManualDevices { get; }
        public IpAddressModel[] StoredAddresses { get; }
        
        public DevicesPanelConfigModel(ManualDeviceConfigModel[] manualDevices, IpAddressModel[] storedAddresses)   
        {
            ManualDevices = manualDevices;
            StoredAddresses = storedAddresses;
        }
    }
    
    internal static class DevicesPanelEx
    {
        internal static DevicesPanelConfigModel Convert(this DevicesPanelConfig dev)
        {
            var conf = DevicesPanelConfig.GetValid(dev);
            // Missing device or address arrays become empty; an unrecognized device type comes
            // back as a null element rather than being skipped.
            var manualDevices = conf.ManualDevices?.Select(it => it.Convert())?.ToArray() ?? new ManualDeviceConfigModel[0];
            var addresses = conf.StoredAddresses?.Select(it => it.Convert())?.ToArray() ?? new IpAddressModel[0];
            return new DevicesPanelConfigModel(manualDevices, addresses);
        }
        
        internal static DevicesPanelConfig Convert(this DevicesPanelConfigModel dev)
        {
            // Unlike the read direction, both model arrays must be non-null here, or Select
            // throws.
            return DevicesPanelConfig.Create(
                dev.ManualDevices.Select(it => it.Convert()).ToArray(),
                dev.StoredAddresses.Select(it => it.Convert()).ToArray());
        }
    }
                        
    public class DevicePanelConfigManager : ConfigManagerBase<DevicePanelConfigManager>
    {
        private readonly ConfigManager<DevicesPanelConfig> _confManager;
        public IObservable<ConfigsPair<DevicesPanelConfigModel>> ObserveConfig { get; }

        private static readonly EventLoopScheduler Ctx;
        static DevicePanelConfigManager()
        {
            Ctx = new EventLoopScheduler();
        }

        private readonly CompositeTrack _disposables = new CompositeTrack();
        private DevicePanelConfigManager()
        {
            // Same directory as the UI layout config but a different file name, so the two configs
            // are stored separately.
            _confManager = _disposables.AddNew(new ConfigManager<DevicesPanelConfig>(
                DeviceConfigEnvironmentConfig.DiscoveredConfigDir, 
                EnvironmentConfig.ConfigName, 
                DefaultConfig, 
                Ctx,
                GetType().Name));
            
            // Loads and saves back once on the scheduler, rewriting the file in normalized form,
            // such as legacy pattern devices in their simple-URI shape.
            CreateDefault();
            
            ObserveConfig = SafeEx.Select(_confManager.ObserveConfig, it => new ConfigsPair<DevicesPanelConfigModel>(it.Previous?.Convert(), it.Current.Convert()),
                    e => LoggerEx.Log(e))
                .ReplayShare();
        }

        public static DevicePanelConfigManager Get()
        {
            return Get(() => new DevicePanelConfigManager());
        }

        private void CreateDefault()
        {
            CommonEx.Invoke(Ctx, () =>
            {
                _confManager.Save(Load().Convert());
            }, e => LoggerEx.Log(e));		
        }

        private DevicesPanelConfigModel Load()
        {
            var conf = _confManager.Load();
            return conf.Convert();
        }

        /// <summary>
        /// Conversion happens inside the queued action, so a failure is logged, not thrown to the
        /// caller.
        /// </summary>
        public void Save(DevicesPanelConfigModel model)
        {
            CommonEx.Invoke(Ctx, () =>
            {
                _confManager.Save(model.Convert());
            }, e => LoggerEx.Log(e));		
        }
        
        public void SetAddresses(IpAddressModel[] toArray)
        {
            CommonEx.Invoke(Ctx, () =>
            {
                var conf = Load();
                // Replaces the whole address list with the given array and keeps the loaded
                // devices.
                var toSave = new DevicesPanelConfigModel(conf?.ManualDevices ?? new ManualDeviceConfigModel[0], toArray);
                _confManager.Save(toSave.Convert());
            }, e => LoggerEx.Log(e));		
        }
        
        public void RemoveManual(Guid id)
        {
            CommonEx.Invoke(Ctx, () =>
            {
                var conf = Load();
                // Removes every device with a matching Id; if none matches, the config is saved
                // unchanged.
                var toSave = new DevicesPanelConfigModel(conf.ManualDevices.Where(it => it.Id != id).ToArray(), conf.StoredAddresses ?? new IpAddressModel[0]);
                _confManager.Save(toSave.Convert());
            }, e => LoggerEx.Log(e));
        }
        
        public void AddManualDevice(ManualDeviceConfigModel dev)
        {
            CommonEx.Invoke(Ctx, () =>
            {
                var conf = Load();
                // Appends without checking Id, so adding the same device twice stores two entries,
                // and RemoveManual with that Id then drops both.
                var toSave = new System.Collections.Generic.List<ManualDeviceConfigModel>();
                if (conf != null)
                {
                    toSave.AddRange(conf.ManualDevices);
                }
                toSave.Add(dev);
                var toSaveModel = new DevicesPanelConfigModel(toSave.ToArray(), conf?.StoredAddresses ?? new IpAddressModel[0]);
                _confManager.Save(toSaveModel.Convert());
            }, e => LoggerEx.Log(e));
        }
        
        private DevicesPanelConfig DefaultConfig()
        {
            // Fallback with empty device and address arrays, used by ConfigManager when it needs a
            // default.
            return DevicesPanelConfig.Create(new ManualDeviceConfig[0], new IpAddressConfig[0]);
        }

        /// <summary>
        /// As in the UI manager, only the disposing path releases the tracked ConfigManager.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            Release(_disposables);
        }
    }
}
