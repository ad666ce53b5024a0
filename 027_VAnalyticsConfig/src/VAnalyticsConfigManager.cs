/*
 * Keeps one channel's preset configuration in an XML file under that channel's directory and
 * publishes every change as a previous/current pair of models. Reads and writes go through a
 * ConfigManager that is built once the directory exists. The public edit methods load the current
 * config, rebuild the module list as a new model, convert it back and save it. Edits run on a
 * scheduler shared by every instance, and failures inside them are logged instead of reaching the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Xml.Serialization;

using Ixnotro.Common.Configs;
using Ixnotro.Core.Configs;

using Loggers;

using UtilsCommon;

using UtilsDisposables;

namespace VAnalytics.Config
{
    public class VAnalyticsConfigManager : DisposableBase
    {
        public const string AiOverheadHumanPropertyName = "SynetDetector.detectThreshold0";

        public const string HumanPropertyName = "SynetDetector.detectThreshold1";

        public const string BikePropertyName = "SynetDetector.detectThreshold2";

        public const string VehiclePropertyName = "SynetDetector.detectThreshold0";

        public const string DetectPropertyName = "SynetDetector.detectThreshold0";

        public const string DetectMalePropertyName = "SynetClassifier.detectThresholdMale";

        public const string DetectFemalePropertyName = "SynetClassifier.detectThresholdFemale";

        private readonly CompositeTrack _disposables = new CompositeTrack();

        private readonly ConfigManager<VAnalyticsConfig> _confManager;

        private readonly string _chanName;

        /// <summary>
        /// Static, so every manager, whatever its channel, does its config work on the same
        /// event-loop thread, and edits from different channels never run side by side.
        /// </summary>
        private static readonly IScheduler _ctx = new EventLoopScheduler();

        private const string _confFilePath = "vaconfig.xml";

        public IObservable<ConfigsPair<VAnalyticsConfigModel>> ObserveConfig { get; }

        public VAnalyticsConfigManager(string chanName) : base(null)
        {
            _chanName = chanName;
            // Runs before the ConfigManager is built so the channel directory exists when it is
            // used; a failure here is only logged, and construction continues.
            PreparePath(chanName);
            _confManager = new ConfigManager<VAnalyticsConfig>(
                Path.Combine(CoreEnvironmentConfig.CoreConfigDir, chanName),
                _confFilePath,
                DefaultConfig,
                _ctx,
                GetType().Name + "_" + chanName);

            _disposables.Add(_confManager);

            // Previous can be null, and the null-conditional turns it into a null model; the
            // second lambda hands errors to the logger.
            ObserveConfig = _confManager.ObserveConfig.Select(
                it => new ConfigsPair<VAnalyticsConfigModel>(it.Previous?.Convert(), it.Current.Convert()),
                e => Logger.Log(e))
                .ReplayShare();
        }

        public void CreatePresetDefaults(string presetName, IReadOnlyDictionary<string, string> values) =>
            _ctx.Invoke(
                () =>
                    {
                        var conf0 = Load();
                        if (conf0 == null)
                        {
                            return;
                        }

                        // Leaves the file untouched when any module already carries presetName, so
                        // existing values are never overwritten; otherwise the new module goes
                        // first in the list.
                        if (!conf0.MergeModules.All(i => i.Name != presetName))
                        {
                            return;
                        }

                        var newConf = new VAnalyticsConfigModel(
                            conf0.MergeModules.Where(i => i.Name != presetName)
                                .StartWith(
                                    new PresetMergeModuleModel(
                                        presetName,
                                        values.Select(i => new PresetValueModel(i.Key, i.Value)).ToArray())).ToArray());

                        _confManager.Save(newConf.Convert());
                    },
                e => e.Log());

        public void SetValues(string name, PresetValueModel[] values) =>
            _ctx.Invoke(
                () =>
                    {
                        var conf0 = Load();
                        if (conf0 == null)
                        {
                            return;
                        }

                        // Drops any module with this name and puts the new one first: modules [A,
                        // B] with SetValues("B", v) become [B(v), A].
                        var newConf = new VAnalyticsConfigModel(
                            conf0.MergeModules.Where(i => i.Name != name)
                                .StartWith(new PresetMergeModuleModel(name, values)).ToArray());

                        _confManager.Save(newConf.Convert());
                    },
                e => e.Log());

        private VAnalyticsConfigModel Load()
        {
            // A null load means there is nothing to edit, and both edit methods then return
            // without saving.
            var conf = _confManager.Load();
            if (conf == null)
            {
                return null;
            }

            return conf.Convert();
        }

        private VAnalyticsConfig DefaultConfig() => VAnalyticsConfig.Create(new PresetMergeModule[0]);

        private void PreparePath(string channelName)
        {
            // Create config directory
            try
            {
                Directory.CreateDirectory(Path.Combine(CoreEnvironmentConfig.CoreConfigDir, channelName));
            }
            catch (Exception e)
            {
                e.Log();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            // Disposes the ConfigManager added in the constructor and logs errors rather than
            // throwing; the finalizer path does nothing.
            _disposables.Dispose(e => e.Log());
        }
    }
}
