/*
 * Configuration contract: reads and replaces the preset list, toggles analytics, activates a
 * preset, and exposes each of these changes as an Rx observable.
 */
using System;

namespace VAnalytics.CYVIVIA
{
    public interface IVaConfig
    {
        VaPreset[] Presets { get; }

        IObservable<bool> ObserveAnalytcsEnabled { get; }

        IObservable<VaPreset[]> ObservePresetsCollection { get; }

        IObservable<VaPreset> ObserveActivePreset { get; }

        void EnableAnlytics(bool enable);

        void AddPreset(VaPreset preset);

        void ActivatePreset(VaPreset preset);

        void SetPresets(VaPreset[] presets);
    }
}
