/*
 * Manages one channel's configuration file, which lives in a folder named after the channel under
 * CoreEnvironmentConfig.CoreConfigDir. An instance wraps a ConfigManager<CoreChannelConfig> and
 * publishes its changes through ObserveConfig as pairs of previous and current
 * CoreChannelConfigModel values. Each setter queues a read-modify-write on the instance's event
 * loop scheduler: it loads the stored config and returns without saving if nothing is stored.
 * Otherwise it rebuilds the immutable model with the changed parts, converts it back to the XML
 * shape and saves it. Static helpers create, probe and read a channel's file without an instance.
 */
using Ixnotro.Common.Configs;
using Ixnotro.Common.Types;
using Ixnotro.Common.Utils;
using Ixnotro.Core.Configs.PlayBack;
using Loggers;
using System;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using UtilsCommon;
using UtilsDisposables;
using static UtilsCommon.CommonEx;

namespace Ixnotro.Core.Configs
{

    public class ChannelConfigManager : ConfigManagerBase<ChannelConfigManager>
    {
        /// <summary>
        /// Loads and saves the channel's XML file, and it receives _ctx as its scheduler.
        /// </summary>
        private readonly ConfigManager<CoreChannelConfig> _confManager;
        /// <summary>
        /// Holds the scheduler and the config manager so that Dispose releases both together.
        /// </summary>
        readonly CompositeTrack _disposables = new CompositeTrack();
        private readonly string _chanName;
        private readonly IScheduler _ctx;
        /// <summary>
        /// Each setter passes its work here together with an error handler that logs the exception.
        /// </summary>
        private static IDisposable Invoke(IScheduler ctx, Action act, Action<Exception> onErr) => ctx.Invoke(act, onErr);
        


        private ChannelConfigManager(string chanName)
        {
            // The scheduler must exist before the ConfigManager is constructed, because that
            // manager takes it as its context.
            this._ctx = _disposables.AddNew(new EventLoopScheduler());
            this._chanName = chanName;
            // Creates the channel folder before the ConfigManager is given a path inside it;
            // failures here are only logged.
            PreparePath(chanName);
            _confManager = new ConfigManager<CoreChannelConfig>(
                Path.Combine(CoreEnvironmentConfig.CoreConfigDir, chanName),
                EnvironmentConfig.ConfigName, DefaultConfig, _ctx, $"{GetType().Name}_{chanName}");
            _disposables.Add(_confManager);
            // Converts both sides of each change into model form; Previous stays null when the
            // source pair has none, and mapping errors go to the logging handler.
            ObserveConfig = SafeEx.Select(_confManager.ObserveConfig, it => new ConfigsPair<CoreChannelConfigModel>(
            it.Previous?.Convert(),
                it.Current.Convert()), e => { Loggers.Logger.Log(e); }).ReplayShare();
        }

        public IObservable<ConfigsPair<CoreChannelConfigModel>> ObserveConfig { get; }


        /// <summary>
        /// Serializes the converted model to CoreConfigDir/chanId/ConfigName after creating
        /// VaConfigDir and the channel folder. StreamWriter overwrites any existing file at that
        /// path. Any failure, including one during conversion, is logged rather than thrown, so the
        /// method returns normally either way.
        /// </summary>
        public static void Create(string chanId, CoreChannelConfigModel model)
        {
            try
            {
                Directory.CreateDirectory(CoreEnvironmentConfig.VaConfigDir);
                string chanDir = System.IO.Path.Combine(CoreEnvironmentConfig.CoreConfigDir, chanId);
                string newConfigPath = System.IO.Path.Combine(chanDir, EnvironmentConfig.ConfigName);
                var conf = model.Convert();

                System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof
                    (CoreChannelConfig));
                Directory.CreateDirectory(chanDir);
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(newConfigPath))
                {

                    xmlSerializer.Serialize(sw, conf);
                    sw.Flush();
                    sw.Close();
                }
            }
            catch (Exception e)
            {
                e.Log();
            }
        }

        /// <summary>
        /// A zero-length file counts as absent, so a file truncated to 0 bytes reports false just
        /// like a missing one.
        /// </summary>
        public static bool ConfigExistNotEmpty(string chanName)
        {
            string configPath = Path.Combine(CoreEnvironmentConfig.CoreConfigDir, chanName, EnvironmentConfig.ConfigName);
            return File.Exists(configPath) && new FileInfo(configPath).Length > 0;
        }

        /// <summary>
        /// Makes sure the folders exist, then reads the file through ConfigManager's static loader,
        /// without constructing an instance or its scheduler.
        /// </summary>
        public static CoreChannelConfig LoadOnStart(string chanName)
        {
            PreparePath(chanName);
            var confName = EnvironmentConfig.ConfigName; 
            return ConfigManager<CoreChannelConfig>.LoadInitial(Path.Combine(Path.Combine(CoreEnvironmentConfig.CoreConfigDir,chanName),confName));
        }

        /// <summary>
        /// Hands a factory for this channel to the base class Get, which decides whether to build a
        /// new instance.
        /// </summary>
        public static ChannelConfigManager Get(string chanName)
        {
            return ConfigManagerBase<ChannelConfigManager>.Get(() => new ChannelConfigManager(chanName));
        }
        /// <summary>
        /// Returns the channel's path under VaConfigDir; no folder is created here.
        /// </summary>
        public static string GetVaConfigDir(string chan)
        {
            return Path.Combine(CoreEnvironmentConfig.VaConfigDir, chan);
        }

        /// <summary>
        /// Replaces only the credentials inside Playback and keeps every other field through
        /// SetPlayback.
        /// </summary>
        public void SetCredentials(Credentials cred)
        {
            Invoke(_ctx, () =>
            {
                CoreChannelConfigModel conf = Load();
                if (conf == null)
                {
                    return;
                }
                var p = conf.Playback.SetCredentials(cred);
                
                var newConf = conf.SetPlayback(p);
                
                _confManager.Save(newConf.Convert());

            }, (e) => e.Log());
        }

        /// <summary>
        /// Applies resolution, stream type, stream format and the hardware flag in one chain on the
        /// current playback model; each Set call's result feeds the next.
        /// </summary>
        public void SetCommonPlaybackConfiguration(Resolutions resolution, StreamTypes streamType,
            StreamFormates streamFormat, bool isHardWare)
        {
            Invoke(_ctx, () =>
            {
                CoreChannelConfigModel conf = Load();
                if (conf == null)
                {
                    return;
                }

                var pback = conf.Playback.SetResolution(resolution)
                    .SetStreamType(streamType).SetStreamFormates(streamFormat).SetIsHardWare(isHardWare);

                // Rebuilds the channel model field by field, copying everything except Playback
                // from the loaded config.
                var newConf = new CoreChannelConfigModel(conf.Id.Value, conf.Name, conf.CreateTime, conf.CameraTypes,
                    pback, conf.Analytics, conf.Online, conf.Permissions, conf.NoRestart, conf.Configured,conf.HistogramDisabled);

                _confManager.Save(newConf.Convert());

            }, (e) => e.Log());
        }

        /// <summary>
        /// Treats the stored playback as a WebCamPlaybackConfigModel; only the selected resolution
        /// and the hardware flag change.
        /// </summary>
        public void SetWebCamPlaybackConfiguration( ResolutionModel resolution, bool isHardWare)
        {
            Invoke(_ctx, () =>
            {
                CoreChannelConfigModel conf = Load();
                if (conf == null)
                {
                    return;
                }

                var pback = (conf.Playback as WebCamPlaybackConfigModel).SetSelectedResolution(resolution)
                    .SetIsHardWare(isHardWare);

                var newConf = new CoreChannelConfigModel(conf.Id.Value, conf.Name, conf.CreateTime, conf.CameraTypes,
                    pback, conf.Analytics, conf.Online, conf.Permissions, conf.NoRestart, conf.Configured, conf.HistogramDisabled);

                _confManager.Save(newConf.Convert());

            }, (e) => e.Log());
        }

        /// <summary>
        /// Because resolution is dynamic, the SetConfiguration overload is picked at run time from
        /// the argument's actual type. A ResolutionModel goes to the webcam variant and a
        /// CommonResolutionModel to the common one. Any other type makes the runtime binder throw
        /// here on the caller's thread, before anything is queued.
        /// </summary>
        public void SetCamConfiguration(string name, dynamic resolution, StreamTypes streamType,
            StreamFormates streamFormat, bool isHardWare, int framesToSkip, bool disable)
        {
            SetConfiguration(name, resolution, streamType, streamFormat, isHardWare, framesToSkip, disable);
        }

        /// <summary>
        /// Webcam variant: besides the playback settings it sets the frames to skip and the
        /// disabled flag, and it takes the channel name from the caller instead of keeping the
        /// stored one.
        /// </summary>
        private void SetConfiguration(string name, ResolutionModel resolution, StreamTypes streamType,
            StreamFormates streamFormat, bool isHardWare, int framesToSkip, bool disable)
        {
            Invoke(_ctx, () =>
            {
                CoreChannelConfigModel conf = Load();
                if (conf == null)
                {
                    return;
                }

                var pback = (conf.Playback as WebCamPlaybackConfigModel).
                    SetSelectedResolution(resolution).
                    SetStreamType(streamType).
                    SetStreamFormates(streamFormat).
                    SetIsHardWare(isHardWare).SetFramesToSkip(framesToSkip).
                    SetDisabled(disable);

                var newConf = new CoreChannelConfigModel(conf.Id.Value, name, conf.CreateTime, conf.CameraTypes,
                    pback, conf.Analytics, conf.Online, conf.Permissions, conf.NoRestart, conf.Configured, conf.HistogramDisabled);

                _confManager.Save(newConf.Convert());

            }, (e) => e.Log());
        }

        /// <summary>
        /// Common variant: it sets the playback resolution from resolution.Resolution and otherwise
        /// matches the webcam variant, including the new name.
        /// </summary>
        private void SetConfiguration(string name, CommonResolutionModel resolution, StreamTypes streamType,
            StreamFormates streamFormat, bool isHardWare, int framesToSkip, bool disable)
        {
            Invoke(_ctx, () =>
            {
                CoreChannelConfigModel conf = Load();
                if (conf == null)
                {
                    return;
                }


                var pback = conf.Playback.SetResolution(resolution.Resolution)
                    .SetStreamType(streamType).SetStreamFormates(streamFormat).SetIsHardWare(isHardWare).SetFramesToSkip(framesToSkip).SetDisabled(disable);

                var newConf = new CoreChannelConfigModel(conf.Id.Value, name, conf.CreateTime, conf.CameraTypes,
                    pback, conf.Analytics, conf.Online, conf.Permissions, conf.NoRestart, conf.Configured, conf.HistogramDisabled);

                _confManager.Save(newConf.Convert());

            }, (e) => e.Log());
        }



        /// <summary>
        /// Only Online and Permissions change, and Convert writes permission into the XML Data
        /// element.
        /// </summary>
        public void SetPermission(bool online, int permission)
        {
            Invoke(_ctx, () =>
            {
                CoreChannelConfigModel conf = Load();
                if (conf == null)
                {
                    return;
                }

                var newConf = new CoreChannelConfigModel(conf.Id.Value, conf.Name, conf.CreateTime, conf.CameraTypes,
                    conf.Playback, conf.Analytics, online, permission, conf.NoRestart, conf.Configured, conf.HistogramDisabled);

                _confManager.Save(newConf.Convert());

            }, (e) => e.Log());
        }


        /// <summary>
        /// Both addresses go to the playback model as given; Playback.SetHostAddress decides how
        /// each is used.
        /// </summary>
        public void SetHostAddress(Uri value1, Uri value2)
        {
            Invoke(_ctx, () =>
            {
                var conf = Load();
                if (conf == null)
                {
                    return;
                }

                var p = conf.Playback.SetHostAddress(value1, value2);
               
                var newConf = new CoreChannelConfigModel(conf.Id.Value, conf.Name, conf.CreateTime, conf.CameraTypes,
                    p, conf.Analytics, conf.Online, conf.Permissions, conf.NoRestart, conf.Configured, conf.HistogramDisabled);
                
                _confManager.Save(newConf.Convert());

            }, (e) => e.Log());
        }        
        
        /// <summary>
        /// Sets Configured to true, which Convert writes as NotConfigured false; no method here
        /// sets it back.
        /// </summary>
        public void SetConfigured()
        {
            Invoke(_ctx, () =>
            {
                var conf = Load();
                if (conf == null)
                {
                    return;
                }
                                
                var newConf = new CoreChannelConfigModel(conf.Id.Value, conf.Name, conf.CreateTime, conf.CameraTypes,
                    conf.Playback, conf.Analytics, conf.Online, conf.Permissions, conf.NoRestart, true, conf.HistogramDisabled);
                
                _confManager.Save(newConf.Convert());

            }, (e) => e.Log());
        }


        /// <summary>
        /// Returns null when the ConfigManager yields nothing, and every setter treats that as a
        /// reason to skip the update.
        /// </summary>
        CoreChannelConfigModel? Load()
        {
            var res = _confManager.Load();

            return res?.Convert();
        }

        /// <summary>
        /// Passed to ConfigManager as the default-config source; it supplies no default.
        /// </summary>
        CoreChannelConfig? DefaultConfig()
        {
            return null;
        }

        /// <summary>
        /// Creates the channel folder and VaConfigDir. CreateDirectory succeeds when a folder
        /// already exists, and any other failure is logged so that construction continues.
        /// </summary>
        static void PreparePath(string channelName)
        {
            try
            {
                Directory.CreateDirectory(Path.Combine(CoreEnvironmentConfig.CoreConfigDir, channelName));
                Directory.CreateDirectory(CoreEnvironmentConfig.VaConfigDir);
            }
            catch (Exception e)
            {
                e.Log();
            }
        }

        /// <summary>
        /// Releases the owned scheduler and config manager only on explicit disposal, and does
        /// nothing when called with disposing false.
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
