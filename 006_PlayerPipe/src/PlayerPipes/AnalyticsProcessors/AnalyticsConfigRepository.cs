/*
 * Keeps the analytics configuration as an XML file in an "Analytics" folder under a channel
 * directory. LoadOrCreate is the entry point. It creates the folder if needed and reads the stored
 * config through Load. If nothing can be read, it builds a default and writes it. Either way it
 * then points the config at the folder. Read and write errors are logged, not thrown.
 */
using System.IO;
using System.Xml.Serialization;
using System;
using Loggers;
using VAnalytics.CYVIVIA.VaConfig;
using UtilsCommon;

namespace Player.Pipe.PlayerPipes.AnalyticsProcessors
{
    internal sealed class AnalyticsConfigRepository
    {
        public string AnalyticsDirectory { get; }
        public string ConfigFilePath { get; }

        public AnalyticsConfigRepository(string channelDir)
        {
            // Example: channel directory "ch1" gives "ch1/Analytics/vaconfig.xml".
            AnalyticsDirectory = Path.Combine(channelDir, "Analytics");
            ConfigFilePath    = Path.Combine(AnalyticsDirectory, "vaconfig.xml");
        }

        public VaConfig LoadOrCreate()
        {
            // Must happen before Save, which writes into this folder.
            Directory.CreateDirectory(AnalyticsDirectory);

            var cfg = Load();
            // Null means either no file or a file that failed to deserialize, so an unreadable
            // file is overwritten with defaults.
            if (cfg == null)
            {
                cfg = VaConfig.CreateDefault();
                Save(cfg);
            }
            else
            {
                cfg.Refresh();
            }

            cfg.SetDirectories(AnalyticsDirectory);
            return cfg;
        }

        public void Save(VaConfig config)
        {
            try
            {
                // Exceptions are logged with the path and swallowed, so callers get no sign that a
                // write failed.
                config.Serialize(ConfigFilePath);
            }
            catch (Exception e) { LoggerEx.Log(e,$"path: {ConfigFilePath}"); }
        }

        private VaConfig Load()
        {
            if (!File.Exists(ConfigFilePath))
                return null;

            VaConfig config = null;
            try
            {
                using (var fs = File.OpenRead(ConfigFilePath))
                {
                    var xs = new XmlSerializer(typeof(VaConfig));
                    config = (VaConfig)xs.Deserialize(fs);
                    config.FixActive();
                }
                // Writes the config back after FixActive so the file holds the corrected form.
                Save(config);
            }
            catch (Exception e) { LoggerEx.Log(e); }

            return config;
        }
    }
}
