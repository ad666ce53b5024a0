/*
 * Defines the contract for an analytics module: callers read and change preset types, values and
 * orientation, switch analytics on or off, check the AI flags, hold an Onvif and an analytics
 * model, and save configuration. Preset collection changes are pushed through an observable.
 */
using VeldaNia.Config;
using Ixnotro.Common.Models;
using System;
using VAnalytics.Config;


namespace VAnalytics.CYVIVIA
{
    public interface IVaModule
    {
        IObservable<VaConfig.VaPresetModel[]> ObservePresetsCollection { get; }
        PresetTypes GetPresetType(VaConfig.VaPreset preset);
        void SetPresetValue(VaConfig.VaPreset preset, PresetValueModel[] values);
        PresetTypes GetActivePresetType();
        bool GetAiSupported();
        bool GetAiEnabled();


        /// <summary>
        /// The config model is passed in, so the caller picks which configuration the named
        /// property is read from.
        /// </summary>
        Property GetPresetValue(VaConfig.VaPreset preset, string name, VAnalyticsConfigModel conf);

        void SetModel(Model.ModelOnvif model);

        void SetPresets(String Name);
        void EnableAnlytics(bool v);
        bool GetEnableAnlytics();
        /// <summary>
        /// Sets the preset array and the analytics flag in one call.
        /// </summary>
        void SetPresetsAndEnable(VaConfig.VaPresetModel[] presets, bool v);
        void AddPreset(string path, string name);
        Model.ModelOnvif GetModel();
        AnalyticsModel GetAnalyticsModel();
        void SetAnalyticsModel(AnalyticsModel model);
        void SaveConfig();
        PresetModel GetPresetModel();
        PresetOrientations GetPresetOrientation(VaConfig.VaPreset preset);

    }
}
