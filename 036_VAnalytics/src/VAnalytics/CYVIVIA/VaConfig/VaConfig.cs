/*
 * Holds the analytics configuration: the preset list, the heatmap, the skip value, the enabled
 * flag and the per-event settings. Changes to the preset collection, the active preset and the
 * enabled state are published through Rx subjects. The active preset is whichever VaPreset has
 * Default set; the activation methods set that flag by name and publish the result. Assigning
 * Presets copies each preset whose Filename is an existing file into the Presets folder under a
 * GUID name, so SetDirectories has to run before such presets are assigned. Refresh merges the
 * stored presets with the built-in ones after dropping the hidden names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using System.Xml.Serialization;
using Loggers;
using VAnalytics.CYVIVIA.Flow;
using VAnalytics.VaCommon.Flow;
using UtilsCommon;
using Event = VAnalytics.CYVIVIA.Flow.Event;

namespace VAnalytics.CYVIVIA.VaConfig
{
    public class VaConfig : IVaConfig
    {
        /// <summary>
        /// A replay buffer of one lets late subscribers get the last activated preset; it has no
        /// value until the first activation.
        /// </summary>
        private readonly ISubject<VaPresetModel> _subjActivePreset;
        /// <summary>
        /// Starts with an empty array, so subscribers receive an empty collection before any
        /// presets are published.
        /// </summary>
        private readonly BehaviorSubject<VaPresetModel[]> _subjPresets;
        private int _skip;

        [XmlIgnore] public List<EventSettings> eventsSettings;
        [XmlIgnore] public string AnalyticsDir;

        [XmlIgnore] public IObservable<VaPresetModel[]> ObservePresetsCollection => _subjPresets;
        [XmlIgnore] public IObservable<VaPresetModel> ObserveActivePreset => _subjActivePreset;

        /// <summary>
        /// Recomputed on each read; Path.Combine throws while AnalyticsDir is null.
        /// </summary>
        [XmlIgnore] public string presetsDir => Path.Combine(AnalyticsDir, "Presets");

        private readonly ISubject<bool> _subjAnalyticsEnabled;
        [XmlIgnore] public IObservable<bool> ObserveAnalytcsEnabled => _subjAnalyticsEnabled;

        private bool _enabled = true;

        public VaConfig()
        {
            _subjActivePreset = new ReplaySubject<VaPresetModel>(1);
            _subjPresets = new BehaviorSubject<VaPresetModel[]>(new VaPresetModel[0]);
            _subjAnalyticsEnabled = new ReplaySubject<bool>(1);
        }

        public VaPreset[] Presets
        {
            get => _presets;
            set
            {
                // Each preset whose Filename names an existing file is copied into presetsDir
                // under a new GUID name, and its Filename becomes that bare name rather than a
                // full path. A failed copy, for example with no directory set, is logged and the
                // Filename is left as it was. Presets whose file does not exist, such as the
                // built-in names like "top", are kept untouched. The passed objects themselves are
                // modified.
                foreach (var preset in value)
                {
                    if (!File.Exists(preset.Filename)) continue;
                    var name = Guid.NewGuid() + ".preset";
                    try
                    {
                        File.Copy(preset.Filename, Path.Combine(presetsDir, name));
                        preset.Filename = name;
                    }
                    catch (Exception e)
                    {
                        LoggerEx.Log(e);
                    }
                }

                _presets = value;
            }
        }

        public void SetPresets(VaPresetModel[] presets)
        {
            // Presets is assigned before publishing, so the copy step has already rewritten
            // Filename on the shared VaPreset objects; VaPresetModel.Filename reads through to
            // them, so subscribers see the new names.
            Presets = presets.Select(i => i.Preset).ToArray();
            _subjPresets.OnNext(presets);
        }

        public Heatmap Heatmap
        {
            get => _heatmap;
            set => _heatmap = value;
        }

        public int Skip
        {
            get => _skip;
            set
            {
                // Unlike Enabled, Skip raises no notification.
                if (_skip == value) return;
                _skip = value;
            }
        }

        public bool Enabled
        {
            get => _enabled;
            set
            {
                // Only real changes are published; the initial true is never pushed, so
                // ObserveAnalytcsEnabled stays silent until the value first changes.
                if (_enabled == value) return;
                _enabled = value;
                _subjAnalyticsEnabled.OnNext(_enabled);
            }
        }

        public void SetSkip(int skip)
        {
            Skip = skip;
        }

        /// <summary>
        /// Field initializers run before the constructor body whatever their position in the class,
        /// so these defaults are in place before any member is used.
        /// </summary>
        private Heatmap _heatmap = new Heatmap();
        private VaPreset[] _presets = new VaPreset[0];

        public void EnableAnlytics(bool enable)
        {
            Enabled = enable;
        }

        public static VaConfig CreateDefault()
        {
            // Order matters: event settings come first, then the embedded presets, then activation
            // of the preset flagged Default, which among the built-ins is DefaultPreset. First
            // throws if no preset is flagged.
            var config = new VaConfig {eventsSettings = CreateDefaultEventSettings()};
            config.CreateEmbeddedPresets();
            config.ActivatePreset(config.Presets.First(p => p.Default).Name);
            return config;
        }

        public void SetDirectories(string analyticsDir)
        {
            AnalyticsDir = analyticsDir;
        }

        public static List<EventSettings> CreateDefaultEventSettings()
        {
            // One settings entry is created per enum name, with Enum.Parse turning the name back
            // into its numeric id; only MotionInRegionOn starts with SaveScreens enabled.
            var types = Enum.GetNames(typeof(Event.Types));
            var eventsSettings = new List<EventSettings>();

            foreach (var t in types)
            {
                eventsSettings.Add(new EventSettings
                {
                    typeId = (int) Enum.Parse(typeof(Event.Types), t),
                    Enabled = true,
                    SaveScreens = t == "MotionInRegionOn" ? true : false
                });
            }

            return eventsSettings;
        }

        public void Refresh()
        {
            var ones = string.Join(Environment.NewLine,
                Presets.Select(i => $"filename = {i.Filename}  Name = {i.Name}  Default = {i.Default}"));
            LoggerEx.Log(Environment.NewLine + "PRESETS:" + Environment.NewLine + ones);
            var presets = GetDefault();

            // Hidden synonym presets are dropped from the stored list, so a stored
            // TopCameraQueuePreset disappears here.
            var presetsFiltered = _presets.Where(i=>!PresetDefines.IsHidden(i.Name)).ToArray();

            // The join is keyed by Name on both sides; the presets in its ToAdd part are appended
            // after the stored ones.
            var update = presetsFiltered.UpdateJoin(presets, e => e.Name, e => e.Name);
            var allPresets = presetsFiltered.Concat(update.ToAdd.Select(i => i.Preset).ToArray()).ToArray();
            // Reassigning runs the setter's copy step over the merged list.
            Presets = allPresets;

            _subjPresets.OnNext(Presets.Select(i => i.Convert()).ToArray());
            // If several presets are flagged, ActivatePreset keeps the flag only on those named
            // like the first; if none is flagged, the null name is logged and nothing is
            // published.
            ActivatePreset(Presets.FirstOrDefault(p=>p.Default)?.Name);
        }

        public void FixActive()
        {
            // Moves the Default flag from the active preset to its canonical name, so an active
            // TopCameraQueuePreset hands it to TopCameraPreset. Nothing is published to the
            // active-preset stream. If the canonical name is not in the list, no preset ends up
            // flagged.
            var preset = Presets.FirstOrDefault(i => i.Default);
            if (preset == null)
            {
                LoggerEx.Log(Environment.NewLine + "DEFAULT PRESET NOT FOUNDED!!");
                return;
            }
            
            preset.Default = false;
            
            var correctedName = PresetDefines.GetName(preset.Name);
            LoggerEx.Log(Environment.NewLine + "Active preset correction was: " + preset.Name + "  now: " + correctedName+Environment.NewLine);
            Presets.ForEach
            (i =>
                {
                    i.Default = i.Name == correctedName;
                },
                e =>
                {
                    LoggerEx.Log(e);
                }
            );
        }

        private VaPresetModel[] GetDefault()
        {
            // Builds the ten built-in presets, leaving out the hidden ones. Only DefaultPreset is
            // flagged; the others are false, either set explicitly or by the bool default.
            // Filenames are bare names from PresetDefines, such as "top", and Convert attaches
            // each preset's display order.
            return new[]
            {
                new VaPreset
                {
                    Name = PresetDefines.AiUniversalPreset, External = false, Default = false,
                    Filename = PresetDefines.GetFileName(PresetDefines.AiUniversalPreset)
                },
                new VaPreset
                {
                    Name = PresetDefines.AiPeopleOverheadPreset, External = false, Default = false,
                    Filename = PresetDefines.GetFileName(PresetDefines.AiPeopleOverheadPreset)
                },
                new VaPreset
                {
                    Name = PresetDefines.AiPeopleTiltedPreset, External = false, Default = false,
                    Filename = PresetDefines.GetFileName(PresetDefines.AiPeopleTiltedPreset)
                },
                new VaPreset
                {
                    Name = PresetDefines.FaceDetectionPreset, External = false, Default = false,
                    Filename = PresetDefines.GetFileName(PresetDefines.FaceDetectionPreset)
                },
                new VaPreset
                {
                    Name = PresetDefines.DefaultPreset, External = false, Default = true,
                    Filename = PresetDefines.GetFileName(PresetDefines.DefaultPreset)
                },
                new VaPreset
                {
                    Name = PresetDefines.TopCameraPreset, External = false,
                    Filename = PresetDefines.GetFileName(PresetDefines.TopCameraPreset),
                },
                new VaPreset
                {
                    Name = PresetDefines.TopCameraLowSenPreset, External = false,
                    Filename = PresetDefines.GetFileName(PresetDefines.TopCameraLowSenPreset)
                },
                new VaPreset
                {
                    Name = PresetDefines.TopCameraHighSenPreset, External = false,
                    Filename = PresetDefines.GetFileName(PresetDefines.TopCameraHighSenPreset)
                },
                new VaPreset
                {
                    Name = PresetDefines.AngeCameraHighSenPreset, External = false,
                    Filename = PresetDefines.GetFileName(PresetDefines.AngeCameraHighSenPreset)
                },
                new VaPreset
                {
                    Name = PresetDefines.AngeCameraLowSenPreset, External = false,
                    Filename = PresetDefines.GetFileName(PresetDefines.AngeCameraLowSenPreset)
                }
            }.Select(i=>i.Convert()).ToArray();
        }

      
        

        private void CreateEmbeddedPresets()
        {
            // Publishes the models first, then assigns the same VaPreset objects to Presets, so
            // any Filename rewrite by the setter shows through the published models.
            var presets = GetDefault();
            _subjPresets.OnNext(presets.ToArray());
            Presets = presets.Select(i => i.Preset).ToArray();
        }


        public void AddPreset(VaPresetModel preset)
        {
            // Only presets whose source file exists are added. A failed copy is swallowed silently
            // and the preset is still added with its original path.
            if (File.Exists(preset.Filename))
            {
                var name = Guid.NewGuid() + ".preset";
                try
                {
                    File.Copy(preset.Filename, Path.Combine(presetsDir, name));
                    preset.Preset.Filename = name;
                }
                catch
                {
                }

                // The new array is published before it is assigned, so subscribers get it before
                // the setter's copy step runs.
                var presets = Presets.StartWith(preset.Preset).ToArray();
               _subjPresets.OnNext(presets.Select(i=>i.Convert()).ToArray());
                Presets = presets;
            }
        }


        /// <summary>
        /// Sets Default on every preset with this name and clears it on all the others. An unknown
        /// name clears every flag and publishes null, while a null name is logged and changes
        /// nothing.
        /// </summary>
        public void ActivatePreset(string name)
        {
            if (name == null)
            {
                LoggerEx.Log(Environment.NewLine + "preset is NULL" + Environment.NewLine);
                return;
            }
            
            Presets.ForEach
            (i => { i.Default = i.Name == name; },
                e=>
                {
                    LoggerEx.Log(e);
                }
            );
            
            _subjActivePreset.OnNext(Presets.FirstOrDefault(i => i.Default)?.Convert());
        }
        
        public void ActivatePreset(VaPresetModel preset)
        {
            if (preset == null)
            {
                LoggerEx.Log(Environment.NewLine + "preset is NULL" + Environment.NewLine);
                return;
            }

            Presets.ForEach
            (i => { i.Default = i.Name == preset.Name; },
                e =>
                {
                    LoggerEx.Log(e);
                }
            );
            
            // Only names are compared. When nothing matches, FirstOrDefault yields null and the
            // null-tolerant Convert extension passes null on instead of throwing.
            _subjActivePreset.OnNext(Presets.FirstOrDefault(i => i.Default).Convert());
        }

        public VaPreset ActivePreset
        {
            get
            {
                // Each read writes a log line.
                var pres = Presets.FirstOrDefault(i => i.Default);
                LoggerEx.Log("Active preset: " + pres?.Filename + "     " + pres?.Name);
                return pres;
            }
        }
    }
}
