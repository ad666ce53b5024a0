/*
 * Holds the video analytics configuration: an enabled flag, heatmap grid, histogram switch,
 * per-event settings and a list of presets. The enabled flag, the preset list and the active
 * preset are pushed to Rx observers. Presets are either built in, created by GetDefault with names
 * from PresetDefines and file names from FilesMap, or imported from files that are copied into a
 * Presets folder under AnalyticsDir. Activating a preset sets Default on each entry whose name
 * matches, clears it on the others, and publishes the first marked entry. The copy target is built
 * from AnalyticsDir, so SetDirectories must run before an import for the copy to take place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Xml.Serialization;
using UtilsCommon;
using Loggers;

namespace VAnalytics.CYVIVIA
{
    /// <summary>
    /// Maps each built-in preset name to the value GetDefault stores in that preset's Filename.
    /// </summary>
    public static class PresetDefines
    {
        public const string AiUniversalPreset = "AiUniversalPreset";
        public const string DefaultPreset = "DefaultPreset";
        public const string TopCameraPreset = "TopCameraPreset";
        public const string TopCameraLowSenPreset = "TopCameraLowSenPreset";
        public const string TopCameraHighSenPreset = "TopCameraHighSenPreset";
        public const string TopCameraCorrTrackerPreset = "TopCameraCorrTrackerPreset";
        public const string TopCameraQueuePreset = "TopCameraQueuePreset";
        public const string AngeCameraHighSenPreset = "AngeCameraHighSenPreset";
        public const string AngeCameraLowSenPreset = "AngeCameraLowSenPreset";
        public const string OverheadStaticTrackerLoSen = "OverheadStaticTrackerLoSen";
        public const string OverheadVeryLoSen = "OverheadVeryLoSen";

        static PresetDefines()
        {
            // Every name constant above has an entry here; GetDefault indexes this map directly,
            // so a constant without an entry would make it throw KeyNotFoundException.
            FilesMap = new Dictionary<string, string>()
            {
                [AiUniversalPreset] = "ai_default",
                [DefaultPreset] = "Default",
                [TopCameraPreset] = "top",
                [TopCameraLowSenPreset] = "top_lo_sen",
                [TopCameraHighSenPreset] = "top_hi_sen",
                [TopCameraCorrTrackerPreset] = "top_corr_tr",
                [TopCameraQueuePreset] = "top_queue",
                [AngeCameraHighSenPreset] = "angle_hi_sen",
                [AngeCameraLowSenPreset] = "angle_lo_sen",
                [OverheadStaticTrackerLoSen] = "overhead_static_tracker_lo_sen",
                [OverheadVeryLoSen] = "overhead_very_lo_sen"
            };
        }

        public static IReadOnlyDictionary<string, string> FilesMap { get; }
    }


    public class VaConfig : IVaConfig
    {

        /// <summary>
        /// Size-one replay, so an observer that subscribes late still receives the most recently
        /// activated preset, or null if the last activation matched no name.
        /// </summary>
        private readonly ISubject<VaPreset> _subjActivePreset;
        private readonly BehaviorSubject<VaPreset[]> _subjPresets;
        private ISubject<bool> _subjAnalyticsEnabled;

        /// <summary>
        /// Root folder for analytics data, set by SetDirectories and left out of XML serialization.
        /// </summary>
        [XmlIgnore]
        public string AnalyticsDir;

        [XmlIgnore]
        public IObservable<VaPreset[]> ObservePresetsCollection => _subjPresets;

        [XmlIgnore]
        public IObservable<VaPreset> ObserveActivePreset => _subjActivePreset;

        public VaConfig()
        {
            _subjActivePreset = new ReplaySubject<VaPreset>(1);
            // Starts as an empty array, so subscribers get a value at once; AddPreset builds on
            // its current Value.
            _subjPresets = new BehaviorSubject<VaPreset[]>(new VaPreset[] {});
            // Size-one replay with no initial value: nothing reaches observers until Enabled
            // actually changes.
            _subjAnalyticsEnabled = new ReplaySubject<bool>(1);
        }

        /// <summary>
        /// If AnalyticsDir is null, Path.Combine throws here; both callers evaluate this inside
        /// their try, so the copy is skipped and Filename is kept.
        /// </summary>
        [XmlIgnore]
        public string presetsDir => Path.Combine(AnalyticsDir, "Presets");

        /// <summary>
        /// Assigning copies each entry whose Filename names an existing file into presetsDir under
        /// a new GUID name with a .preset extension, then rewrites that entry's Filename to the
        /// bare new name without a folder. Entries whose file is absent are stored unchanged, and a
        /// failed copy is swallowed and leaves Filename as it was. The incoming array and its
        /// objects are kept and changed in place.
        /// </summary>
        public VaPreset[] Presets
        {
            get { return _presets; }
            set
            {
                foreach(var preset in value)
                {
                    if (!File.Exists(preset.Filename)) continue;
                    var filename = Guid.NewGuid().ToString() + ".preset";
                    try
                    {
                        File.Copy(preset.Filename, Path.Combine(presetsDir, filename));

                        preset.Filename = filename;
                    }
                    catch { }
                }
                _presets = value;
            }
        }


        [XmlIgnore]
        public IObservable<bool> ObserveAnalytcsEnabled => _subjAnalyticsEnabled;

        /// <summary>
        /// Runs the Presets setter first, so observers receive the entries with Filename already
        /// rewritten to the copied names.
        /// </summary>
        public void SetPresets(VaPreset[] presets)
        {
            Presets = presets;
            _subjPresets.OnNext(presets);
        }

        /// <summary>
        /// Goes through Enabled, so passing the current value publishes nothing.
        /// </summary>
        public void EnableAnlytics(bool enable)
        {
            Enabled = enable;
        }

        private bool _enabled = true;
        private bool _enableHistograms = true;
        private Heatmap _heatmap = new Heatmap();

        /// <summary>
        /// CreateDefault fills this with one entry per event type; the plain constructor leaves it
        /// null.
        /// </summary>
        [XmlIgnore]
        public List<VAnalytics.VaCommon.Flow.EventSettings> eventsSettings;

        private VaPreset[] _presets = new VaPreset[] {};

        public Heatmap Heatmap
        {
            set { _heatmap = value; }
            get { return _heatmap; }
        }

        public bool Enabled
        {
            get => _enabled;
            set
            {
                // Equal values return early: on a new config Enabled is already true, so
                // EnableAnlytics(true) emits nothing and the replay subject stays empty.
                if (_enabled == value) return;
                _enabled = value;
                _subjAnalyticsEnabled.OnNext(_enabled);
            }
        }

        public bool EnableHistograms
        {
            set { _enableHistograms = value; }
            get { return _enableHistograms; }
        }

        /// <summary>
        /// Builds a config with default event settings and the built-in presets, then activates the
        /// entry marked Default, which from GetDefault is DefaultPreset; First throws if no entry
        /// is marked.
        /// </summary>
        public static VaConfig CreateDefault()
        {
            var cfg = new VaConfig
            {
                eventsSettings = CreateDefaultEventSettings()
            };

            cfg.CreateEmbeddedPresets();

            cfg.ActivatePreset(cfg.Presets.First(p => p.Default));

            return cfg;
        }
        

        public void SetDirectories(string analyticsDir)
        {
            AnalyticsDir = analyticsDir;
        }

        public delegate string DirHlr();

        /// <summary>
        /// Adds one entry per name in the event Types enum, each enabled, and Enum.Parse turns the
        /// name back into its numeric id. Only MotionInRegionOn gets SaveScreens true; every other
        /// type ends with false.
        /// </summary>
        public static List<VAnalytics.VaCommon.Flow.EventSettings> CreateDefaultEventSettings()
        {
            var r = new List<VAnalytics.VaCommon.Flow.EventSettings>();
            foreach (var type in Enum.GetNames(typeof(VAnalytics.CYVIVIA.Flow.Event.Types)))
            {
                r.Add(new VAnalytics.VaCommon.Flow.EventSettings
                {
                    typeId = (int)Enum.Parse(typeof(VAnalytics.CYVIVIA.Flow.Event.Types), type),
                    Enabled = true,
                    SaveScreens = type == nameof(VAnalytics.CYVIVIA.Flow.Event.Types.MotionInRegionOn)
                });
            }
            return r;
        }

        /// <summary>
        /// Merges the built-in presets back into the current list. UpdateJoin keys both sides by
        /// Name, and its ToAdd entries are appended after the existing ones. The result goes
        /// through the Presets setter and is published, and then the first entry marked Default is
        /// activated; First throws if none is marked.
        /// </summary>
        public void Refresh()
        {
            // Logs each preset's file name, name and Default flag before the merge.
            var presets = string.Join(Environment.NewLine,
                Presets.Select(i => $"filename = {i.Filename}  Name = {i.Name}  Default = {i.Default}"));

            LoggerEx.Log(Environment.NewLine + "PRESETS:" + Environment.NewLine + presets);

            var defaultPreset = GetDefault();

            var r = _presets.UpdateJoin(defaultPreset, e => e.Name, e => e.Name);
            var res = Presets.Concat(r.ToAdd).ToArray();

            Presets = res;
            _subjPresets.OnNext(Presets);
            ActivatePreset(Presets.First(p => p.Default));
        }

        /// <summary>
        /// Builds new instances on each call, eleven in all, none of them external; DefaultPreset
        /// is the only one set Default true here, and AiUniversalPreset is set false explicitly.
        /// </summary>
        private VaPreset[] GetDefault()
        {
            return new VaPreset[] {
                new VaPreset
                {
                    Name = PresetDefines.AiUniversalPreset, External = false,
                    Default = false, Filename= PresetDefines.FilesMap[PresetDefines.AiUniversalPreset] },
                new VaPreset
                {
                    Name=PresetDefines.DefaultPreset, External=false, Default=true,
                    Filename = PresetDefines.FilesMap[PresetDefines.DefaultPreset] },
                new VaPreset
                {
                    Name = PresetDefines.TopCameraPreset, External= false,
                    Filename = PresetDefines.FilesMap[PresetDefines.TopCameraPreset] },
                new VaPreset
                {
                    Name = PresetDefines.TopCameraLowSenPreset, External = false,
                    Filename=PresetDefines.FilesMap[PresetDefines.TopCameraLowSenPreset] },
                new VaPreset
                {
                    Name = PresetDefines.TopCameraHighSenPreset, External = false,
                    Filename = PresetDefines.FilesMap[PresetDefines.TopCameraHighSenPreset] },
                new VaPreset
                {
                    Name = PresetDefines.TopCameraCorrTrackerPreset, External = false,
                    Filename = PresetDefines.FilesMap[PresetDefines.TopCameraCorrTrackerPreset] },
                new VaPreset
                {
                    Name = PresetDefines.TopCameraQueuePreset, External = false,
                    Filename = PresetDefines.FilesMap[PresetDefines.TopCameraQueuePreset] },
                new VaPreset
                {
                    Name = PresetDefines.AngeCameraHighSenPreset, External = false,
                    Filename = PresetDefines.FilesMap[PresetDefines.AngeCameraHighSenPreset] },
                new VaPreset
                {
                    Name = PresetDefines.AngeCameraLowSenPreset, External = false,
                    Filename = PresetDefines.FilesMap[PresetDefines.AngeCameraLowSenPreset] },
                new VaPreset
                {
                    Name = PresetDefines.OverheadStaticTrackerLoSen, External = false,
                    Filename = PresetDefines.FilesMap[PresetDefines.OverheadStaticTrackerLoSen] },
                new VaPreset
                {
                    Name = PresetDefines.OverheadVeryLoSen, External = false,
                    Filename = PresetDefines.FilesMap[PresetDefines.OverheadVeryLoSen] },
            };
        }

        /// <summary>
        /// Publishes the built-in list before assigning it; both hold the same array, so Filename
        /// changes made by the setter also show in the published array.
        /// </summary>
        private void CreateEmbeddedPresets()
        {
            var res = GetDefault();

            _subjPresets.OnNext(res);
            Presets = res;
        }
        
        public void AddPreset(VaPreset preset)
        {
            // Returns without adding anything if the source file is missing.
            if (!File.Exists(preset.Filename)) return;

            var filename = Guid.NewGuid().ToString() + ".preset";
            // A failed copy is ignored, and the preset is still added with its original path.
            try
            {
                File.Copy(preset.Filename, Path.Combine(presetsDir, filename));
                preset.Filename = filename;
            }
            catch { }
            // The new preset goes ahead of the currently published array; for example, existing
            // presets A and B become [new, A, B]. Assigning Presets afterwards runs the setter's
            // copy step over every entry again.
            var newPresets = _subjPresets.Value.StartWith(new[] { preset }).ToArray();
            _subjPresets.OnNext(newPresets);
            Presets = newPresets;
        }

        /// <summary>
        /// Sets Default true on each entry whose Name matches and false on the rest, so with unique
        /// names exactly one entry is marked. It then publishes the first marked entry, or null
        /// when no name matched. Matching is by Name, not by reference, so a different instance
        /// with the same name also works.
        /// </summary>
        public void ActivatePreset(VaPreset preset)
        {
            Presets.ForEach(i =>
                i.Default = i.Name == preset.Name, e => LoggerEx.Log(e));
            _subjActivePreset.OnNext(Presets.FirstOrDefault(i => i.Default));
        }

        /// <summary>
        /// Works like the overload above but takes the name string directly; it is not part of
        /// IVaConfig.
        /// </summary>
        public void ActivatePreset(string name)
        {
            Presets.ForEach(i =>
                i.Default = i.Name == name, e => LoggerEx.Log(e));
            _subjActivePreset.OnNext(Presets.FirstOrDefault(i => i.Default));
        }

        /// <summary>
        /// Returns the first entry marked Default, or null, and logs its file name and name on
        /// every read.
        /// </summary>
        public VaPreset ActivePreset
        {
            get
            {
                var p = Presets.FirstOrDefault(i => i.Default);
                LoggerEx.Log($"Active preset: {p?.Filename}     {p?.Name}");
                return p;
            }
        }
    }
}
