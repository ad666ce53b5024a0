/*
 * Immutable pairing of an analytics preset with its preset type; ConvertMetadataManager reads its
 * Preset to look up thresholds.
 */
using Ixnotro.Common.Models;
using VAnalytics.CYVIVIA.VaConfig;

namespace Player.Pipe.PlayerPipes.AnalyticsProcessors
{
    public class PresetDescription
    {
        public VaPresetModel Preset { get; }
        public PresetTypes PresetType { get; }

        public PresetDescription(VaPresetModel preset, PresetTypes presetType)
        {
            Preset = preset;
            PresetType = presetType;
        }
    }
}
