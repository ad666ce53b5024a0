/*
 * Persists the device panel's UI layout (panel size, events size, collapsed flag and collapsed
 * camera-type headers) through a generic ConfigManager and publishes changes as previous/current
 * model pairs. The serialized type DevicesPanelUiConfig and the immutable
 * DevicesPanelUiConfigModel are mapped both ways by DevicesPanelUiConfigEx. Each public setter
 * queues a full load, change and save on one static EventLoopScheduler, so updates run one after
 * another and each starts from the latest saved file. Load fills in a missing nested Conf0 or
 * header array before conversion.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui.Configs;
using Loggers;
using UtilsCommon;
using UtilsDisposables;

namespace PanelDevices.Config
{
    public class DevicePanelUiConfigManager : ConfigManagerBase<DevicePanelUiConfigManager>
    {
        private readonly ConfigManager<DevicesPanelUiConfig> _confManager;
        public IObservable<ConfigsPair<DevicesPanelUiConfigModel>> ObserveConfig { get; }
        public IObservable<bool> ObserveProcessing => _confManager.ObserveProcessing;
        
        /// <summary>
        /// Static, so all work of this manager class shares one event-loop thread; the
        /// ConfigManager receives it too.
        /// </summary>
        private static readonly EventLoopScheduler Ctx;
        static DevicePanelUiConfigManager()
        {
            Ctx = new EventLoopScheduler();
        }

        public static DevicePanelUiConfigManager Get()
        {
            return Get(() => new DevicePanelUiConfigManager());
        }

        private readonly CompositeTrack _disposables = new CompositeTrack();
        private DevicePanelUiConfigManager()
        {
            // Registered in _disposables, so Dispose releases the ConfigManager along with
            // everything else tracked there.
            _confManager = _disposables.AddNew(new ConfigManager<DevicesPanelUiConfig>(
                DeviceConfigEnvironmentConfig.DiscoveredConfigDir, 
                DeviceConfigEnvironmentConfig.UiConfigName, 
                DefaultConfig, 
                Ctx, 
                GetType().Name));
            
            // Queued before ObserveConfig is built; it loads, normalizes and saves back, so a file
            // lacking Conf0 or CollapsedHeaders is rewritten with empty values.
            CreateDefault();
            
            // Previous is null-conditional because the first pair may have no previous config;
            // conversion errors go to the logger instead of the subscriber.
            ObserveConfig = SafeEx.Select(_confManager.ObserveConfig, it => new ConfigsPair<DevicesPanelUiConfigModel>(it.Previous?.Convert(), it.Current.Convert()), e => LoggerEx.Log(e)).ReplayShare();
        }
        
        private void CreateDefault()
        {
            CommonEx.Invoke(Ctx, () =>
            {
                _confManager.Save(Load().Convert());
            }, e => LoggerEx.Log(e));		
        }

        /// <summary>
        /// Reads the file and replaces a null Conf0 with an empty Config and null headers with an
        /// empty array; Convert reads Conf0.CollapsedHeaders directly, so these fills must come
        /// first.
        /// </summary>
        private DevicesPanelUiConfigModel Load()
        {
            
                var conf = _confManager.Load();
                conf.Conf0 = conf.Conf0 ?? new DevicesPanelUiConfig.Config();
                conf.Conf0.CollapsedHeaders = conf.Conf0.CollapsedHeaders ?? new CameraTypes[0];
                return conf.Convert();
        }

        public void CollapseExceptManual()
        {
            CommonEx.Invoke(Ctx, () =>
            {
                var conf = Load();
                // Keeps size and events size, clears the panel collapsed flag and replaces the
                // header list with exactly Manual and default(CameraTypes), whatever was collapsed
                // before.
                var utils = new DevicesPanelUiConfigModel(conf.Size, conf.EventsSize, false, new []{CameraTypes.Manual, default(CameraTypes)});
                Console.WriteLine($"save ui conf collapsed = {utils.Collapsed}, size = {utils.Size}");
                _confManager.Save(utils.Convert());
            }, e => LoggerEx.Log(e));	
        }

        public void SetCollapsed(bool vis)
        {
            CommonEx.Invoke(Ctx, () =>
            {
                var conf = Load();
                // Only the collapsed flag changes; size, events size and headers come from the
                // freshly loaded file.
                var utils = new DevicesPanelUiConfigModel(conf.Size, conf.EventsSize, vis, conf.CollapsedHeaders);
                Console.WriteLine($"save ui conf collapsed = {utils.Collapsed}, size = {utils.Size}");
                _confManager.Save(utils.Convert());
            }, e => LoggerEx.Log(e), _disposables);	        }

        public void SetCollapsedHeader(CameraTypes ctype, bool collapsed)
        {
            CommonEx.Invoke(Ctx, () =>
            {
                var conf = Load();
                // Example: headers [Manual], collapsing X gives [Manual, X]; collapsing X again
                // leaves it unchanged because of the All check; expanding X removes every X entry,
                // and expanding a type not present leaves the array as is.
                var utils = conf.CollapsedHeaders;
                if (collapsed)
                {
                    if (utils.All(i => i != ctype))
                    {
                        utils = utils.Concat(new []{ctype}).ToArray();
                    }
                }
                
                if (!collapsed)
                {
                    utils = utils.Where(i => i != ctype).ToArray();
                }
                
                var model = new DevicesPanelUiConfigModel(conf.Size, conf.EventsSize, conf.Collapsed, utils);
                Console.WriteLine($"save ui conf collapsed = {model.Collapsed}, size = {model.Size}");
                _confManager.Save(model.Convert());
            }, e => LoggerEx.Log(e), _disposables);	        }
        
        /// <summary>
        /// Fallback config passed to ConfigManager; EventsSize is not set and stays at its default.
        /// </summary>
        private DevicesPanelUiConfig DefaultConfig()
        {
            return new DevicesPanelUiConfig
            {
                Conf0 = new DevicesPanelUiConfig.Config
                {
                    CollapsedHeaders = new CameraTypes[0],
                },
                Collapsed = false,
                Size = 0d,
            };
        }

        /// <summary>
        /// Only the disposing path releases tracked resources; a finalizer-path call does nothing.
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
    
    public class DevicesPanelUiConfig : PanelUiConfig
    {
        /// <summary>
        /// Nested container for the header list; may be null after deserialization until Load fills
        /// it.
        /// </summary>
        public Config Conf0 { get; set; }

        /// <summary>
        /// Returns Conf0 as it is, with no fill-in; Load is where null values are replaced.
        /// </summary>
        internal static Config GetValid(DevicesPanelUiConfig conf)
        {
            return conf.Conf0;
        }
        
        /// <summary>
        /// Sets only the header list; size, events size and collapsed keep their defaults.
        /// </summary>
        public static DevicesPanelUiConfig Create(CameraTypes[] collapsedHeaders)   
        {
            
            return new DevicesPanelUiConfig
            {
                Conf0 = new Config
                {
                    CollapsedHeaders = collapsedHeaders,
                }
            };
        }
        
        public class Config
        {
            public CameraTypes[] CollapsedHeaders { get; set; }
        }
    }
    
    public class DevicesPanelUiConfigModel : PanelUiConfigModel
    {
        public CameraTypes[] CollapsedHeaders { get; }
        public DevicesPanelUiConfigModel(double size, double eventsSize, bool collapsed, CameraTypes[] collapsedHeaders) 
            : base(size, eventsSize, collapsed)
        {
            CollapsedHeaders = collapsedHeaders;
        }
    }
    
    public static class DevicesPanelUiConfigEx
    {
        public static DevicesPanelUiConfigModel Convert(this DevicesPanelUiConfig dev)
        {
            var conf = DevicesPanelUiConfig.GetValid(dev);
            // Size, EventsSize and Collapsed come from the PanelUiConfig base; the header array is
            // passed on as the same reference.
            return new DevicesPanelUiConfigModel(dev.Size, dev.EventsSize, dev.Collapsed, conf.CollapsedHeaders);
        }
        
        public static DevicesPanelUiConfig Convert(this DevicesPanelUiConfigModel dev)
        {
            // EventsSize is copied here, so a model passed through this conversion is saved
            // with its own EventsSize.
            return new DevicesPanelUiConfig {Size = dev.Size, EventsSize = dev.EventsSize, Collapsed = dev.Collapsed, Conf0 = new DevicesPanelUiConfig.Config
            {
                CollapsedHeaders = dev.CollapsedHeaders
            }};
        }
    }
}
