/*
 * Holds presets and analytics state: presets are read as an array, and subscribers are told of
 * changes to enablement, the collection and the active preset.
 */
using System;

namespace VAnalytics.CYVIVIA.VaConfig
{
    public interface IVaConfig
    {
        VaPreset[] Presets { get; }

        IObservable<bool> ObserveAnalytcsEnabled { get; }
        IObservable<VaPresetModel[]> ObservePresetsCollection { get; }
        IObservable<VaPresetModel> ObserveActivePreset { get; }
        void EnableAnlytics(bool enable);
        void AddPreset(VaPresetModel preset);
        void ActivatePreset(VaPresetModel preset);
        void SetPresets(VaPresetModel[] presets);
    }
}
