/*
 * Applies one setting to every channel that CoreConfigManager.GetActualChannels returns, reports
 * each channel's state, runs backups and restores through BackupBuilder, and stops or starts the
 * service named by the BrandName resource. Each channel setter reads the channel's config XML and
 * converts it to a CoreChannelConfigModel. It then replaces only the playback settings, rebuilds
 * the model with every other field copied, converts back and writes the file. Failures are caught
 * per channel and logged. Reading a config also writes it straight back, so even state queries
 * touch the files.
 */
using BrandContract;
using Ixnotro.Communication.Config;
using Ixnotro.Core.Configs;
using Ixnotro.Storage.Configs;
using DravoDor.Configs.PanelServiceChannelsConfig;
using PanelDevices.Config;
using PanelRecentEvents.Config;
using ServiceTool;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using UtilsCommon;
using UtilsDisposables;
using VAnalytics;
using VAnalytics.CYVIVIA.VaConfig;
using System.Xml.Serialization;

namespace BatchTool
{
    public partial class Tool:IDisposable
    {
        #region Fields
        /// <summary>
        /// Used as the service name for every ServiceUtil call below.
        /// </summary>
        readonly string _brandName;
        readonly int _brandId;        
        /// <summary>
        /// Receives progress and error text for the user; exceptions inside the helpers go to the
        /// static Logger instead.
        /// </summary>
        private readonly Action<string> logger;
        private readonly string _baseConfigDir;
        CompositeTrack _disposables = new CompositeTrack();

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The casts need BrandName stored as a string and BrandId as a boxed int; a value of
        /// another type throws InvalidCastException here. The base config directory is fixed here
        /// and handed to every BackupBuilder this class creates.
        /// </summary>
        public Tool( Action<string> logger)
        {
            var res = ServiceResourceLoader.InitServiceResources();
            _brandName = (string)res.ResourceDictionary.Get<string, object>("BrandName");
            _brandId = (int)res.ResourceDictionary.Get<string, object>("BrandId", 0);
            _baseConfigDir = Ixnotro.Common.Configs.EnvironmentConfig.ServiceBaseConfigDir;
            this.logger = logger;
        }

        #endregion Constructors

        #region Public methods
        /// <summary>
        /// ChangeNoSignalTimeout catches its own exceptions, so the error lambda here only receives
        /// what escapes that call.
        /// </summary>
        public void SetNoSignalTimeout(int timeout)
        {
            var channels = CoreConfigManager.GetActualChannels();
            logger($"Channels founded: {channels.Length}");

            channels.ForEach(i => 
                ChangeNoSignalTimeout(i, timeout), 
                e => 
                {
                    Logger.Log(e);
                });
        }
        /// <summary>
        /// state is written as the playback disabled flag: true disables each channel, false
        /// enables it.
        /// </summary>
        public void SetChannelsState( bool state)
        {
            var channels = CoreConfigManager.GetActualChannels();
            logger($"Channels founded: {channels.Length}");

            channels.ForEach(i =>
                ChangeChannelDisable(i, state),
                e =>
                {
                    Logger.Log(e);
                });
        }
        public void EnableHardwareDecode(bool useHw)
        {
            var channels = CoreConfigManager.GetActualChannels();
            logger($"Channels founded: {channels.Length}");

            channels.ForEach(i =>
                ChangeChannelUseHardware(i, useHw),
                e =>
                {
                    Logger.Log(e);
                });
        }
        public void SetVideoFramesToSkip( int skip)
        {
            var channels = CoreConfigManager.GetActualChannels();
            logger($"Channels founded: {channels.Length}");

            channels.ForEach(i =>
                ChangeChannelVideoFramesSkip(i, skip),
                e =>
                {
                    Logger.Log(e);
                });
        }
        /// <summary>
        /// Unlike the other setters, this one catches per-channel errors itself and reports them
        /// with the channel id, then goes on to the next channel.
        /// </summary>
        public void SetAnalyticsFramesToSkip( int skip)
        {
            var channels = CoreConfigManager.GetActualChannels();            
            logger($"Channels founded: {channels.Length}");

            channels.ForEach(i => 
            {
                try
                {
                    var name = ChannelName(i);
                    Logger.Log($"channel: {i}");
                    // The analytics folder comes from ChannelConfigManager rather than the core
                    // config path; AnalyticsEnable adds the "Analytics" subfolder.
                    var confDir = ChannelConfigManager.GetVaConfigDir(i);
                    AnalyticsEnable(confDir, skip);
                }
                catch(Exception e)
                {
                    logger($"Error: {i} {Environment.NewLine} {e.Message}");
                }
            },
            e =>
            {
                Logger.Log(e);
            });
        }

        /// <summary>
        /// Numbers start at 1 and follow directory enumeration order, not backup time: three backup
        /// folders become 1, 2 and 3.
        /// </summary>
        public NumeredBackupInfo[] GetBackups()
        {
            var bb = new BackupBuilder(_baseConfigDir);
            return bb.GetBackups().Select((i,c) => new NumeredBackupInfo(i,c+1)).ToArray();
        }
        /// <summary>
        /// Validation runs before anything is written, so when any area fails no backup folder is
        /// created.
        /// </summary>
        public void Backup()
        {
            BackupBuilder bb = new BackupBuilder(_baseConfigDir);

            // The current channel ids are captured now and passed to the core and storage areas.
            var binf = bb.PrepareBackup(CoreConfigManager.GetActualChannels());

            if (!binf.Validate())
            {
                Console.WriteLine("Backup create FAILED. Please fix config first.");
                return;
            }
                
            Console.WriteLine("Backup ready. Saving..");

            bb.CreateBackup(binf);

            Console.WriteLine("Done..");
        }

        /// <summary>
        /// A fresh BackupBuilder is enough because its only state is the base config directory.
        /// </summary>
        public void Restore( BackupInfo binf)
        {
            BackupBuilder bb = new BackupBuilder(_baseConfigDir);
            bb.Restore(binf);
        }

        /// <summary>
        /// Yields one entry per channel; a channel whose config fails to load still appears, as the
        /// id-only ChannelStateInfo from GetChannelState.
        /// </summary>
        public ChannelStateInfo[] GetCurrentState()
        {
            return CoreConfigManager.GetActualChannels()
                .Select(i => GetChannelState(i),
                e =>
                {
                    Logger.Log(e);
                }
                )
                .ToArray();
        }

        #region Apply Analytics

        /// <summary>
        /// Creates the Analytics folder if needed, loads vaconfig.xml, sets the skip count and
        /// writes the file back. When the file does not exist, DeserializeVaConfig gives null.
        /// </summary>
        private void AnalyticsEnable(string channelDir, int skip )
        {
            var vaConfDir = Path.Combine(channelDir, "Analytics");
            Directory.CreateDirectory(vaConfDir);
            var vaConfPath = Path.Combine(vaConfDir, "vaconfig.xml");
            var vaConfig = DeserializeVaConfig(vaConfPath);
            vaConfig.SetSkip(skip);
            SerializeVaConfig(vaConfig, vaConfPath);
        }


        /// <summary>
        /// Also creates the Analytics folder, so reading state can leave an empty folder behind;
        /// the read itself rewrites vaconfig.xml.
        /// </summary>
        int GetAnalyticsSkip(string channelDir)
        {
            var vaConfDir = Path.Combine(channelDir, "Analytics");
            Directory.CreateDirectory(vaConfDir);
            var vaConfPath = Path.Combine(vaConfDir, "vaconfig.xml");
            var vaConfig = DeserializeVaConfig(vaConfPath);
            return vaConfig.Skip;
        }
        #endregion Apply Analytics

        #region Player config

        /// <summary>
        /// The playback setter returns a new playback object, which goes into a freshly built model
        /// with every other field copied from the loaded one. A field added to
        /// CoreChannelConfigModel must therefore be added to this constructor call and to the three
        /// sibling change methods.
        /// </summary>
        void ChangeChannelVideoFramesSkip(string id, int toSkip)
        {
            try
            {
                // Despite its name this is the path of the channel's config file:
                // CoreConfigDir\<id>\<ConfigName>.
                var confDir = Path.Combine(Path.Combine(CoreEnvironmentConfig.CoreConfigDir, id), Ixnotro.Common.Configs.EnvironmentConfig.ConfigName);
                var channelConfig = GetChannelConfigModel(id, confDir);
                var playback = channelConfig.Playback.SetFramesToSkip(toSkip);
                var changed = new CoreChannelConfigModel(channelConfig.Id.ToString(), channelConfig.Name, channelConfig.CreateTime, channelConfig.CameraTypes, playback,
                    channelConfig.Analytics, channelConfig.Online, channelConfig.Permissions, channelConfig.NoRestart, channelConfig.Configured, channelConfig.HistogramDisabled);
                SetChannelConfigModel(changed, confDir);
                // Reached only when no exception was thrown; SerializeConfig logs its own write
                // errors without rethrowing.
                logger($"{channelConfig.Name} .. done");
            }
            catch(Exception e)
            {
                logger(e.Message);
            }
        }


        /// <summary>
        /// Same read, rebuild and write path as ChangeChannelVideoFramesSkip, with only the
        /// hardware flag changed.
        /// </summary>
        void ChangeChannelUseHardware(string id, bool useHw)
        {
            try
            {
                var confDir = Path.Combine(Path.Combine(CoreEnvironmentConfig.CoreConfigDir, id), Ixnotro.Common.Configs.EnvironmentConfig.ConfigName);
                var channelConfig = GetChannelConfigModel(id, confDir);
                var playback = channelConfig.Playback.SetIsHardWare(useHw);
                var changed = new CoreChannelConfigModel(channelConfig.Id.ToString(), channelConfig.Name, channelConfig.CreateTime, channelConfig.CameraTypes, playback,
                    channelConfig.Analytics, channelConfig.Online, channelConfig.Permissions, channelConfig.NoRestart, channelConfig.Configured, channelConfig.HistogramDisabled);
                SetChannelConfigModel(changed, confDir);
                var state = useHw ? "enabled" : "disabled";
                logger($"{channelConfig.Name} use hardware {state}");

            }
            catch(Exception e)
            {
                logger(e.Message);
            }
        }

        /// <summary>
        /// No try block here, so read errors reach the caller; SetAnalyticsFramesToSkip reports
        /// them per channel.
        /// </summary>
        string ChannelName(string id)
        {
            var confDir = Path.Combine(Path.Combine(CoreEnvironmentConfig.CoreConfigDir, id), Ixnotro.Common.Configs.EnvironmentConfig.ConfigName);
            var channelConfig = GetChannelConfigModel(id, confDir);
            return channelConfig.Name;
        }

        /// <summary>
        /// Gathers playback values from the core config and the analytics skip from vaconfig.xml;
        /// on any exception it logs and returns ChannelStateInfo(id) instead.
        /// </summary>
        ChannelStateInfo GetChannelState(string id)
        {
            try
            {
                var confDir = Path.Combine(Path.Combine(CoreEnvironmentConfig.CoreConfigDir, id), Ixnotro.Common.Configs.EnvironmentConfig.ConfigName);
                var channelConfig = GetChannelConfigModel(id, confDir);
                var disabled = channelConfig.Playback.Disabled;
                var hw = channelConfig.Playback.GetSetIsHardWare();
                var name = channelConfig.Name;
                var noSignalTimeout = channelConfig.Playback.NoSignalTimeout;
                var framesToSkip = channelConfig.Playback.FramesToSkip;

                var vaConfDir = ChannelConfigManager.GetVaConfigDir(id);
                var vaSkip = GetAnalyticsSkip(vaConfDir);

                return new ChannelStateInfo(name, disabled, hw, framesToSkip, vaSkip, noSignalTimeout);
            }
            catch(Exception e)
            {
                logger($"Error: {Environment.NewLine}{e.Message}");
            }
            return new ChannelStateInfo(id);
        }

        void ChangeChannelDisable(string id, bool disable)
        {
            try
            {
                var confDir = Path.Combine(Path.Combine(CoreEnvironmentConfig.CoreConfigDir, id), Ixnotro.Common.Configs.EnvironmentConfig.ConfigName);
                var channelConfig = GetChannelConfigModel(id, confDir);
                var playback = channelConfig.Playback.SetDisabled(disable);
                var changed = new CoreChannelConfigModel(channelConfig.Id.ToString(), channelConfig.Name, channelConfig.CreateTime, channelConfig.CameraTypes, playback,
                    channelConfig.Analytics, channelConfig.Online, channelConfig.Permissions, channelConfig.NoRestart, channelConfig.Configured, channelConfig.HistogramDisabled);
                SetChannelConfigModel(changed, confDir);
                var state = disable ? "disabled" : "enabled";
                logger($"{channelConfig.Name} .. {state}");
            }
            catch(Exception e)
            {
                logger(e.Message);
            }
        }

        void ChangeNoSignalTimeout(string id, int timeout)
        {
            try
            {
                var confDir = Path.Combine(Path.Combine(CoreEnvironmentConfig.CoreConfigDir, id), Ixnotro.Common.Configs.EnvironmentConfig.ConfigName);
                var channelConfig = GetChannelConfigModel(id, confDir);
                var playback = channelConfig.Playback.SetNoSignalTimeout(timeout);
                var changed = new CoreChannelConfigModel(channelConfig.Id.ToString(), channelConfig.Name, channelConfig.CreateTime, channelConfig.CameraTypes, playback,
                    channelConfig.Analytics, channelConfig.Online, channelConfig.Permissions, channelConfig.NoRestart, channelConfig.Configured, channelConfig.HistogramDisabled);
                SetChannelConfigModel(changed, confDir);
                var state = $"no signal timeout: {timeout}";
                logger($"{channelConfig.Name} .. {state}");
            }
            catch (Exception e)
            {
                logger(e.Message);
            }
        }
        /// <summary>
        /// Converts the model back to CoreChannelConfig before writing, the reverse of
        /// GetChannelConfigModel; path is the file path built by the caller.
        /// </summary>
        void SetChannelConfigModel(CoreChannelConfigModel changed, string path)
        {
            SerializeConfig(changed.Convert(), path);
        }
        CoreChannelConfigModel GetChannelConfigModel(string id, string path)
        {
            return DeserializeConfig<CoreChannelConfig>(path).Convert();
        }

        #endregion Player config

        #region Service 
        /// <summary>
        /// Returns false only when the service is absent or not running. Otherwise it sends stop,
        /// waits 3 s, terminates the players, waits 3 s more and returns true. The waits are fixed
        /// rather than checks that stopping finished, and an exception also yields true.
        /// </summary>
        public async Task<bool> StopServiceAndChannels()
        {
            try
            {
                if (!ServiceUtil.ServiceExistAndRunning(_brandName))
                    return false;
                logger("Send service stop command..");
                ServiceUtil.AskToStop(_brandName);
                await Task.Delay(3000);
                logger("terminating players..");
                ServiceUtil.TerminatePlayers();
                await Task.Delay(3000);
                return true;
            }
            catch (Exception e)
            {
                return true;
            }
        }

        /// <summary>
        /// Sends the start command and waits a fixed 3 s; the outcome is not checked.
        /// </summary>
        public async Task StartServiceAndChannels()
        {
            logger("Send service start command");
            ServiceUtil.AskToStartIxnotro(_brandName);
            await Task.Delay(3000);
        }

        #endregion Service

        #endregion Public methods

        #region Inner utils

        /// <summary>
        /// Returns default(T), null for reference types, when the file is missing or fails to
        /// parse, logging the parse error. After a successful read it writes the object straight
        /// back to the same path. This happens after the using block has closed the read stream, so
        /// the write does not meet an open handle.
        /// </summary>
        T DeserializeConfig<T>(string ConfPath)
        {
            if (!File.Exists(ConfPath))
            {
                return default(T);
            }

            T configCloned = default(T);
            try
            {
                using (FileStream fs = File.OpenRead(ConfPath))
                {
                    XmlSerializer xTmp = new XmlSerializer(typeof(T));
                    configCloned = (T)xTmp.Deserialize(fs);
                }
                SerializeConfig(configCloned, ConfPath);
            }
            catch (Exception e)
            {
                Logger.Log(e);
            }
            return configCloned;
        }
        /// <summary>
        /// Errors from the Serialize extension are logged through Logger and not rethrown.
        /// </summary>
        void SerializeConfig<T>(T config, string ConfPath)
        {
            try
            {
                config.Serialize(ConfPath);
            }
            catch (Exception e)
            {
                Logger.Log(e);
            }
        }

        #endregion Inner utils

        #region Utils

        /// <summary>
        /// Same read-then-rewrite pattern as DeserializeConfig, with FixActive applied before
        /// writing. Null comes back for a missing file or a parse error. If FixActive throws, the
        /// already parsed object is returned without being written back.
        /// </summary>
        VaConfig DeserializeVaConfig(string vaConfPath)
        {
            if (!File.Exists(vaConfPath))
            {
                return null;
            }
            VaConfig vaConfigCloned = null;
            try
            {
                using (FileStream fs = File.OpenRead(vaConfPath))
                {
                    XmlSerializer xTmp = new XmlSerializer(typeof(VaConfig));
                    vaConfigCloned = (VaConfig)xTmp.Deserialize(fs);
                    vaConfigCloned.FixActive();
                }
                SerializeVaConfig(vaConfigCloned, vaConfPath);
            }
            catch (Exception e)
            {
                Logger.Log(e);
            }
            return vaConfigCloned;
        }

        void SerializeVaConfig(VaConfig config, string vaConfPath)
        {
            try
            {
                config.Serialize(vaConfPath);
            }
            catch (Exception e)
            {
                Logger.Log(e);
            }
        }

        #endregion Utils

        public void Dispose()
        {
            _disposables.Dispose();
        }

        /// <summary>
        /// Pairs a backup with the 1-based number assigned to it in GetBackups.
        /// </summary>
        public class NumeredBackupInfo
        {
            public NumeredBackupInfo(BackupInfo backup, int number)
            {
                Backup = backup;
                Number = number;
            }

            public BackupInfo Backup { get;}
            public int Number { get; }

        }
    }
}
