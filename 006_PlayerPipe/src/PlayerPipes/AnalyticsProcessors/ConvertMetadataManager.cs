/*
 * Keeps the current male and female detection thresholds for one analytics id, and re-reads them
 * whenever the selected preset or the analytics config changes. Updates are observed on the
 * synchronization context captured in the constructor, and GetConvertParams hands out the latest
 * pair. Dispose releases the config manager and the subscription tied to the same container.
 */
using System;
using VeldaNia.Config;
using System.Reactive.Linq;
using System.Threading;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Models;
using Garlebex.VaCommon;
using VAnalytics.CYVIVIA;
using UtilsDisposables;
using VAnalytics.Config;
using System.Globalization;
using Loggers;

namespace Player.Pipe.PlayerPipes.AnalyticsProcessors
{
    internal class ConvertMetadataManager : IDisposable
    {
        private readonly VAnalyticsConfigManager _confMngr;
        private readonly SynchronizationContext _uiContext;
        /// <summary>
        /// These defaults are used until the first preset and config pair yields two parseable
        /// thresholds; male comes first.
        /// </summary>
        private ConvertData _data = new ConvertData(0.75, 0.45);
        private readonly CompositeTrack _disposables = new CompositeTrack();

        public ConvertMetadataManager(string id, IObservable<PresetDescription> obsPreset, IVaModule ivaModule)
        {
            _uiContext = SynchronizationContext.Current;
            _confMngr = _disposables.AddNew(new VAnalyticsConfigManager(id));
            // CombineLatest waits until both sources have produced a value, then re-emits on a
            // change to either.
            obsPreset.CombineLatest(_confMngr.ObserveConfig.Select(i => i.Current), (preset, conf) => new { preset, conf })
                .ObserveOn(_uiContext)
                .Subscribe(i =>
                {
                    var male = (ivaModule.GetPresetValue(i.preset.Preset.Preset, "SynetClassifier.detectThresholdMale", i.conf));
                    var female = (ivaModule.GetPresetValue(i.preset.Preset.Preset, "SynetClassifier.detectThresholdFemale", i.conf));
                    // Both thresholds must be present and parse as numbers, or the previous
                    // values are kept.
                    if (male?.value != null && female?.value != null)
                    {
                        // Invariant culture means a value such as "0.6" parses to 0.6 even where
                        // the local decimal separator is a comma.
                        if (double.TryParse(male.value.value, NumberStyles.Float, CultureInfo.InvariantCulture, out var m) &&
                            double.TryParse(female.value.value, NumberStyles.Float, CultureInfo.InvariantCulture, out var f))
                            _data = new ConvertData(m, f);
                    }
                }, e => LoggerEx.Log(e), _disposables);
        }

        public ConvertData GetConvertParams() { return _data; }

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
