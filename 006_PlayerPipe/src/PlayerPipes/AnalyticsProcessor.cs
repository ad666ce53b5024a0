/*
 * Wraps one channel's CyviviaModule analytics engine: it loads or creates the channel's XML
 * analytics config, feeds raw frames into the module, and turns its metadata, presets, histograms
 * and heatmap into models for callers. Each observable is backed by a ReplaySubject that holds the
 * current inner stream, and the public property applies Switch to it. When Init rebuilds the
 * module, subscribers therefore move to the new module's streams without resubscribing. Most
 * public methods take _sync before touching CyviviaModule, and the same lock covers Init when it
 * replaces the module. The constructor runs Init before anything else, so the module exists before
 * the statistics config starts RunStatistics.
 */
using Ixnotro.Common.Configs;
using Ixnotro.Common.Models;
using Ixnotro.Core.Configs;
using Ixnotro.Storage.Configs;
using Ffmpeg;
using Player.Interfaces;
using System;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using System.Reactive.Concurrency;
using UtilsCommon;
using UtilsDisposables;
using VAnalytics.Config;
using VAnalytics.CYVIVIA;
using VAnalytics.CYVIVIA.Flow;
using VAnalytics.CYVIVIA.Model;
using VAnalytics.Types;
using VeldaNia.Config;

namespace Player.Pipe.PlayerPipes
{
    public partial class AnalyticsProcessor : IVaModule, IDisposable
    {
        #region fields

        /// <summary>
        /// Guards CyviviaModule and its Config. Init replaces the module under this lock, and
        /// NewFrame runs analytics under it, so a config change never overlaps frame processing.
        /// </summary>
        private readonly object _sync = new object();

        /// <summary>
        /// Owns everything the processor disposes: the module slot, the statistics manager, the
        /// statistics slot and the constructor's config subscription.
        /// </summary>
        private readonly CompositeTrack _disposables = new CompositeTrack();

        /// <summary>
        /// Holds the CompositeTrack built by the latest Init. Replacing it disposes the previous
        /// module together with the subscriptions made on it.
        /// </summary>
        private readonly SerialTrack _cyviviaDisposable = new SerialTrack();

        private readonly string Id;

        private readonly ChannelStatisticsConfigManager _statConfManager;

        /// <summary>
        /// Holds the current metadata source. This is either the module's live stream or a one-shot
        /// empty placeholder. A replay size of one lets a late subscriber pick up whichever is
        /// current.
        /// </summary>
        private readonly ReplaySubject<IObservable<VAMetadata>> _subjMetadata =
            new ReplaySubject<IObservable<VAMetadata>>(1);

        /// <summary>
        /// Fires after every Init and whenever the module's enabled flag or active preset changes.
        /// Replay of one hands the latest reset to new subscribers.
        /// </summary>
        private ISubject<Unit> _subjResetAnalytics = new ReplaySubject<Unit>(1);

        /// <summary>
        /// A plain Subject, so subscribers receive only histograms pushed after they subscribe.
        /// Nothing is replayed.
        /// </summary>
        private readonly Subject<HistogramModel[]> _subjHistogram =
            new Subject<HistogramModel[]>();

        private readonly Subject<HeatMapModel> _subjHeatmap =
            new Subject<HeatMapModel>();

        /// <summary>
        /// Init pushes the new CyviviaModule's preset streams here, and Switch moves subscribers to the
        /// rebuilt module without them having to resubscribe.
        /// </summary>
        private readonly ISubject<IObservable<VaPreset[]>> _subjPresetsCollection =
            new ReplaySubject<IObservable<VaPreset[]>>(1);

        /// <summary>
        /// Same pattern as the presets collection, carrying the active preset stream of the current
        /// module.
        /// </summary>
        private readonly ISubject<IObservable<VaPreset>> _subjActivePreset =
            new ReplaySubject<IObservable<VaPreset>>(1);

        /// <summary>
        /// The channel's config directory from ChannelConfigManager. Init appends "Analytics" to
        /// it.
        /// </summary>
        private readonly string _vaConfigPath;
        /// <summary>
        /// The full path of vaconfig.xml, set by each Init and used by SaveConfig.
        /// </summary>
        private string _vaConfigFile;

        /// <summary>
        /// Becomes true after the first successful Init. NewFrame ignores frames until then.
        /// </summary>
        private bool _initialized = false;

        /// <summary>
        /// Running count appended to every event name produced by Convert. It is never reset.
        /// </summary>
        private int _counter = 0;
        #endregion

        public IObservable<Unit> ObserveAnalyticsReset => _subjResetAnalytics;

        /// <summary>
        /// Switch drops the previous source as soon as Init or Stop/StartMetadate pushes a new one.
        /// </summary>
        public IObservable<VAMetadata> ObserveMetadata =>
                _subjMetadata.Switch();

        /// <summary>
        /// Every subscriber gets its own Switch chain, so Convert runs once per subscriber for each
        /// metadata item and advances _counter each time.
        /// </summary>
        public IObservable<EventModelsCollection> ObserveEvents =>
                _subjMetadata
                    .Switch()
                    .Select(Convert);

        public IObservable<HistogramModel[]> ObserveHistogram => _subjHistogram;

        public IObservable<HeatMapModel> ObserveHeatmap => _subjHeatmap;

        public IObservable<VaPreset[]> ObservePresetsCollection => _subjPresetsCollection.Switch();

        public IObservable<VaPreset> ObserveActivePreset => _subjActivePreset.Switch();

        private CyviviaModule CyviviaModule { get; set; }

        /// <summary>
        /// Resolves the channel's analytics directory, builds CyviviaModule from the stored or default
        /// config, and then starts statistics from the channel statistics config.
        /// </summary>
        public AnalyticsProcessor(string id)
        {
            // Id is used both to look up the channel directories and to construct CyviviaModule.
            Id = id;

            using (var manager = new ChannelConfigManager(Id))
                _vaConfigPath = manager.GetVaConfigDir();

            // Added first so that disposing the processor also tears down the current CyviviaModule
            // and its subscriptions.
            _disposables.Add(_cyviviaDisposable);

            // Statistics config changes are read from this manager. AddNew registers it for
            // disposal and returns it.
            _statConfManager = _disposables.AddNew(new ChannelStatisticsConfigManager(id));

            // Holds the currently running statistics. Assigning a new value replaces the previous
            // one.
            var statisticsDisposable = _disposables.AddNew(new SerialTrack());

            // Init must run before the statistics subscription below, because RunStatistics may
            // need CyviviaModule to be in place.
            lock (_sync)
            {
                Init(_vaConfigPath);
            }

            // Handlers run on the SynchronizationContext captured when the constructor runs.
            _statConfManager
                .ObserveConfig
                .ObserveOnSafe(SynchronizationContext.Current)
                .DoOnce(it =>
                {
                    // Clearing the slot first releases the previous statistics run before
                    // RunStatistics starts the next one.
                    statisticsDisposable.Disposable = null;

                    statisticsDisposable.Disposable = RunStatistics(it.Current);
                },
                e => Loggers.LoggerEx.Log(e))
                .Skip(1)
                .Subscribe(it =>
                {
                    // An unchanged config, where Current equals Previous, leaves the running
                    // statistics alone.
                    if (it.Current == it.Previous) return;

                    statisticsDisposable.Disposable = null;

                    statisticsDisposable.Disposable = RunStatistics(it.Current);
                },
                e => Loggers.LoggerEx.Log(e),
                _disposables);
        }

        #region methods

        /// <summary>
        /// Activates a preset by name. The AI preset is swapped for the default one when the module
        /// reports no AI model.
        /// </summary>
        public void SetPresets(string Name)
        {
            lock (_sync)
            {
                var hasAiModel = CyviviaModule.GetAiSupported();

                // Example: "AiUniversalPreset" on a module without AI support activates
                // "DefaultPreset". Every other name passes through unchanged.
                if (Name == "AiUniversalPreset" &&
                    !hasAiModel)
                    Name = "DefaultPreset";

                CyviviaModule.Config.ActivatePreset(Name);
            }
        }

        /// <summary>
        /// Installs new rules and geometry. The track map and heatmap are cleared because data
        /// accumulated under the old model would no longer match it.
        /// </summary>
        public void SetModel(ModelOnvif model)
        {
            lock (_sync)
            {
                CyviviaModule.Model = model;

                CyviviaModule.ResetTrackMap();

                CyviviaModule.ResetHeatmap();
            }
        }

        public PresetTypes GetPresetType(VaPreset preset)
        {
            var result = PresetTypes.None;

            lock (_sync)
            {
                result = CyviviaModule.GetPresetType(preset);
            }

            return result;
        }

        public void SetPresetValue(VaPreset preset, PresetValueModel[] values)
        {
            lock (_sync)
            {
                CyviviaModule.SetPresetValue(preset, values);
            }
        }

        /// <summary>
        /// Reads ActivePreset before GetPresetType takes the lock.
        /// </summary>
        public PresetTypes GetActivePresetType()
        {
            return GetPresetType(CyviviaModule.Config.ActivePreset);
        }

        public bool GetAiSupported()
        {
            var result = false;

            lock (_sync)
            {
                result = CyviviaModule.GetAiSupported();
            }

            return result;
        }

        public bool GetAiEnabled()
        {
            var result = false;

            lock (_sync)
            {
                result = CyviviaModule.GetAiEnabled();
            }

            // The result is written to the log on every call.
            Loggers.LoggerEx.Log($"{Environment.NewLine}Is Ai enabled: {result}");

            return result;
        }

        /// <summary>
        /// Turning analytics on from a disabled state first rebuilds the module from disk, so
        /// in-memory config changes that were not saved are dropped before the flag is set.
        /// </summary>
        public void EnableAnlytics(bool v)
        {
            lock (_sync)
            {
                if (!CyviviaModule.Config.Enabled)
                    Init(_vaConfigPath);

                // The new flag reaches Init's ObserveAnalytcsEnabled subscription, which raises a
                // reset and starts or stops the metadata stream.
                CyviviaModule.Config.EnableAnlytics(v);
            }
        }

        public bool GetEnableAnlytics()
        {
            var result = false;

            lock (_sync)
            {
                result = CyviviaModule.Config.Enabled;
            }

            return result;
        }

        public ModelOnvif GetModel()
        {
            ModelOnvif result = null;

            lock (_sync)
            {
                result = CyviviaModule.Model;
            }

            return result;
        }

        public void SetPresets(VaPreset[] presets)
        {
            lock (_sync)
            {
                CyviviaModule.Config.SetPresets(presets);
            }
        }

        public void ActivatePreset(VaPreset vaPreset)
        {
            lock (_sync)
            {
                CyviviaModule.Config.ActivatePreset(vaPreset);
            }
        }

        /// <summary>
        /// Adds an external preset file. A duplicate name gets a number appended until it is
        /// unique.
        /// </summary>
        public void AddPreset(string path, string name)
        {
            lock (_sync)
            {
                var tmpName = 1;
                // The number is appended to the name as already modified. Example: with "Zone" and
                // "Zone 1" both taken, the loop goes "Zone" → "Zone 1" → "Zone 1 2".
                while (CyviviaModule.Config.Presets.Any(i => i.Name == name))
                {
                    name = $"{name} {tmpName}";
                    tmpName++;
                }

                var preset = new VaPreset
                {
                    Default = false,
                    Name = name,
                    Filename = path,
                    External = true
                };

                CyviviaModule.Config.AddPreset(preset);
            }
        }

        /// <summary>
        /// True when the active preset's name starts with "top" or "overhead", ignoring case. A
        /// missing active preset gives false.
        /// </summary>
        public bool GetIsTopPropfile()
        {
            var result = false;

            lock (_sync)
            {
                result = CyviviaModule.Config.ActivePreset?.Name.ToLower()
                    .StartsWith("top") == true ||
                    CyviviaModule.Config.ActivePreset?.Name.ToLower()
                    .StartsWith("overhead") == true;
            }

            return result;
        }

        public Property GetPresetValue(VaPreset preset, string name, VAnalyticsConfigModel conf)
        {
            Property result;

            lock (_sync)
            {
                result = CyviviaModule.GetPresetValue(preset, name, conf);
            }

            return result;
        }

        /// <summary>
        /// Deletes the channel's analytics files, then disposes the current CyviviaModule. The
        /// CyviviaModule property keeps pointing at the disposed instance.
        /// </summary>
        public void DeleteChannel()
        {
            try
            {
                var channelPath = new DirectoryInfo(_vaConfigPath);

                if (channelPath.Exists)
                    channelPath.DeleteAll(e => Loggers.LoggerEx.Log(e));

                lock (_sync)
                {
                    _cyviviaDisposable.Disposable = null;
                }
            }
            catch (Exception ex)
            {
                Loggers.LoggerEx.Log(ex);
            }
        }

        /// <summary>
        /// Returns per-region histograms collected since the previous call and then clears them in
        /// the module. A disabled or missing module gives null, while an exception gives an empty
        /// array.
        /// </summary>
        public HistogramModel[] GetHistograms()
        {
            // Captured once, so every region in one call shares the same Timestamp.
            var now = DateTime.UtcNow;

            var result = new HistogramModel[0];

            try
            {
                lock (_sync)
                {
                    if (!(CyviviaModule?.Config.Enabled ?? false))
                    {
                        Loggers.LoggerEx.Log("(CyviviaModule?.Config.Enabled ?? false)       skip");

                        return null;
                    }

                    var hist = CyviviaModule.GetHistograms();

                    result = CyviviaModule
                        .Model
                        .ruleRegions
                        .ToArray()
                        .Select(it =>
                        {
                            // hist is keyed by region guid. Item1 is the lifetime histogram, and a
                            // null one is replaced by an empty array.
                            var lifeHist = hist[it.guid].Item1 ?? new int[0];
                            var strLifeHist = string.Join(", ", lifeHist);

                            var counterHist = hist[it.guid].Item2;
                            var strCounterHist = string.Join(", ", counterHist);

                            Loggers.LoggerEx.Log($"{Environment.NewLine}" +
                                $"Histograms for: {it.guid}   {it.name}{Environment.NewLine}" +
                                $"{strCounterHist}{Environment.NewLine}{strLifeHist}");

                            // Trailing zeros are trimmed from the counter histogram by reversing
                            // it, skipping zeros and reversing back. Example: [3, 0, 5, 0, 0]
                            // becomes [3, 0, 5], and an all-zero histogram becomes empty.
                            return new
                            {
                                guid = it.guid,
                                lifeHist = lifeHist,
                                counterHist = counterHist.Reverse()
                                    .SkipWhile(i => i == 0)
                                    .Reverse()
                                    .ToArray()
                            };
                        },
                        e => Loggers.Logger.Log(e))
                        .Select(it =>
                        {
                            return new HistogramModel
                            {
                                RuleId = it.guid,
                                LifetimeHist = it.lifeHist,
                                CounterHist = it.counterHist,
                                Timestamp = now
                            };
                        },
                        e => Loggers.LoggerEx.Log(e))
                        .ToArray();

                    // Clearing after the read means the next call reports only what arrives from
                    // now on.
                    CyviviaModule?.ResetHistograms();
                }
            }
            catch (Exception e)
            {
                Loggers.LoggerEx.Log(e);
            }

            return result;
        }

        /// <summary>
        /// Takes the module's heatmap, resets it and converts it to a HeatMapModel. A disabled or
        /// missing module gives null.
        /// </summary>
        public HeatMapModel GetHeatMap()
        {
            Loggers.LoggerEx.Log($"Collect heatmap");

            HeatMap heatmap;

            lock (_sync)
            {
                if (!(CyviviaModule?.Config.Enabled ?? false))
                {
                    Loggers.LoggerEx.Log($"(CyviviaModule?.Config.Enabled ?? false" +
                        $"  CyviviaModule == null ? {CyviviaModule == null}   CyviviaModule?.Config.Enabled? {CyviviaModule?.Config.Enabled}" +
                        $"     skip");

                    return null;
                }

                // Reading and resetting happen in the same lock, so no frame's contribution falls
                // between them.
                heatmap = CyviviaModule?.GetHeatmap();

                CyviviaModule?.ResetHeatmap();
            }

            Loggers.LoggerEx.Log($"heatmap width: {heatmap.Width} height: {heatmap.Height}");

            var result = new HeatMapModel
            {
                Width = heatmap.Width,
                Height = heatmap.Height,
                Cells = heatmap.Cells?.ToArray()
            };

            return result;
        }

        public BitmapSource GetTrackMap()
        {
            BitmapSource result;

            lock (_sync)
            {
                // Returns null while the module is enabled, so a map is fetched only from a
                // disabled module.
                if (CyviviaModule?.Config.Enabled ?? false) return null;

                result = CyviviaModule?.GetTrackMap();
            }

            return result;
        }

        public void ResetTrackMap()
        {
            lock (_sync)
            {
                // Same enabled check as GetTrackMap: the reset is skipped while analytics are
                // enabled.
                if (CyviviaModule?.Config.Enabled ?? false) return;

                CyviviaModule?.ResetTrackMap();
            }
        }

        /// <summary>
        /// Rebuilds CyviviaModule from the config file on disk, so unsaved in-memory changes are lost.
        /// </summary>
        public void ResetAnalytics()
        {
            lock (_sync)
            {
                Init(_vaConfigPath);
            }
        }

        public void SaveConfig()
        {
            lock (_sync)
            {
                // Writes to the file chosen by the latest Init. Errors are logged inside
                // SerializeConfig.
                SerializeConfig(CyviviaModule.Config, _vaConfigFile);
            }
        }

        /// <summary>
        /// Builds the preset summary. The type is AI only when the active preset is an AI preset
        /// and the module supports AI; any other case gives None.
        /// </summary>
        public PresetModel GetPresetModel()
        {
            PresetModel result = null;

            lock (_sync)
            {
                var cyviviaModue = CyviviaModule;
                if (cyviviaModue == null) return null;

                var aiSupport = cyviviaModue.GetAiSupported();

                Loggers.LoggerEx.Log($"cyviviaModue.GetAiSupported()    ==     {aiSupport}");


                var presetType = (cyviviaModue.GetPresetType(cyviviaModue.Config.ActivePreset) == PresetTypes.AI) ?
                        (aiSupport ? PresetTypes.AI : PresetTypes.None) :
                        PresetTypes.None;

                result = new PresetModel(
                    cyviviaModue.Config.ActivePreset?.Name,
                    presetType,
                    aiSupport);
            }

            return result;
        }

        /// <summary>
        /// Converts the module's tripwires and rule regions into models along with the enabled
        /// flag. A null list gives a null array rather than an empty one.
        /// </summary>
        public AnalyticsModel GetAnalyticsModel()
        {
            AnalyticsModel result = null;

            lock (_sync)
            {
                var cyviviaModue = CyviviaModule;
                if (cyviviaModue == null) return null;

                var running = cyviviaModue.Config.Enabled;

                var tripwires = cyviviaModue.Model.tripwires
                    ?.Select(ConvertTripWire)
                    .ToArray();

                var regions = cyviviaModue.Model.ruleRegions
                    ?.Select(it =>
                        new RegionModel(
                            it.id,
                            it.guid,
                            it.name,
                            it.points
                                ?.Select(p =>
                                    new PointModel(p.X, p.Y))
                                .ToArray()))
                    .ToArray();

                result = new AnalyticsModel(running,
                    tripwires,
                    regions);
            }

            return result;
        }

        /// <summary>
        /// Feeds one raw frame to the analytics. The return value only says whether a module
        /// exists, not whether the frame was processed.
        /// </summary>
        public bool NewFrame(IntPtr input)
        {
            var ret = true;

            lock (_sync)
            {
                ret = CyviviaModule != null;

                // Frames are processed only after a successful Init and only while the config is
                // enabled. Otherwise they are dropped.
                if (_initialized)
                {
                    if (CyviviaModule?.Config.Enabled ?? false)
                        RunAnalytics(input);
                }
            }
            return ret;
        }

        #endregion methods 

        #region private methods

        private void SetHeatMapSettings(StatisticsConfigModel conf)
        {
            lock (_sync)
            {
                // Sets the heatmap grid size in cells from the statistics config. With no module
                // the call is skipped.
                CyviviaModule?.SetHeatmapConf(conf.HeatMap.XCells, conf.HeatMap.YCells);
            }
        }

        /// <summary>
        /// Maps one VAMetadata into event models plus per-rule counters. An exception is logged,
        /// and the arrays not yet built keep their initial empty value.
        /// </summary>
        private EventModelsCollection Convert(VAMetadata meta)
        {
            EventModel[] events = new EventModel[0];
            GuidIntModel[] counters = new GuidIntModel[0];
            try
            {
                // Copies one engine object into an ObjectModel. A null ObjectPath becomes an empty
                // point array.
                ObjectModel GetObject(VAObject o)
                {
                    var result = new ObjectModel
                    {
                        Id = o.Id,
                        Num = o.Num,
                        Origin = o.VaOrigin,
                        SubOrigin = o.VaVehType,
                        ObjectPath = (o.ObjectPath?
                                        .Select(it => new PointModel(it.X, it.Y))
                                        ?? System.Linq.Enumerable.Empty<PointModel>())
                                        .ToArray(),

                        Position = new PointModel(o.Position.Point.X,
                            o.Position.Point.Y),

                        Start = new PointModel(o.Start.Point.X,
                            o.Start.Point.Y),

                        Rect = new RectModel
                        {
                            Left = o.Rect.Left,
                            Top = o.Rect.Top,
                            Right = o.Rect.Right,
                            Bottom = o.Rect.Bottom
                        }
                    };

                    return result;
                }

                // Copies one engine rule into a RuleModel. Null Points become an empty array.
                RuleModel GetRule(VARule r)
                {
                    var rule = new RuleModel
                    {
                        Counter = r.Counter,
                        RuleType = r.RuleType,
                        Id = r.Id,
                        Name = r.Name,

                        Points = (r.Points?
                            .Select(it => new PointModel(it.X, it.Y))
                                        ?? System.Linq.Enumerable.Empty<PointModel>())
                                        .ToArray()
                    };

                    return rule;
                }

                // Joins each event with its object and rule by id. Events whose id has no match
                // are left out of the map and get a null Object or Rule. A repeated id keeps the
                // first match.
                var objectsMap = (meta.VaEvents == null) ?
                    null :
                    (from e in meta.VaEvents
                     join o in meta.VaObjects ?? new VAObject[0] on e.ObjectId equals o.Id
                     select new { ev = e, obj = GetObject(o) })
                     .DistinctBy(i => i.ev).ToDictionary(i => i.ev, i => i.obj);

                var rulesMap = (meta.VaEvents == null) ?
                    null :
                    (from e in meta.VaEvents
                     join o in meta.VaRules ?? new VARule[0] on e.RuleId equals o.Id
                     select new { ev = e, rule = GetRule(o) })
                     .DistinctBy(i => i.ev).ToDictionary(i => i.ev, i => i.rule);

                // Looks up the event's object and casts its origin by numeric value. A null id or
                // an id not found in VaObjects gives Car.
                OriginsModels getOrigin(VAMetadata m, Guid? id)
                {
                    if (id == null) return OriginsModels.Car;

                    VAOrigins? result = m.VaObjects?
                        .FirstOrDefault(o => o.Id == id)?.VaOrigin;

                    int? val = (result == null) ? (int?)null : (int)result;

                    return (val == null) ? OriginsModels.Car : (OriginsModels)val;
                }

                // Same lookup for the vehicle subtype. A null id or an unknown object gives
                // VehNotDefined.
                OriginsSubModels getVehicleType(VAMetadata m, Guid? id)
                {
                    if (id == null) return OriginsSubModels.VehNotDefined;

                    VAVehicleType? result = m.VaObjects?
                        .FirstOrDefault(o => o.Id == id)?.VaVehType;

                    int? val = (result == null) ? (int?)null : (int)result;

                    return (val == null) ? OriginsSubModels.VehNotDefined : (OriginsSubModels)val;
                }

                // Gives the object's Num, or null when the id is null or no object has that id.
                var GetNumber = new Func<VAMetadata, Guid?, int?>((m, id) =>
                {
                    if (id == null) return null;

                    var result = m.VaObjects?
                        .FirstOrDefault(o => o.Id == id)?.Num;

                    return result;
                });

                // Events stays null when the metadata carries no event list.
                events = meta.VaEvents?
                    .Select((it, cnt) =>
                    {
                        // Both maps exist whenever VaEvents is non-null, because they are built
                        // under the same condition.
                        objectsMap.TryGetValue(it, out var obj);
                        rulesMap.TryGetValue(it, out var rule);

                        _counter = _counter + 1;

                        // The name joins the event type, the current POSIX time and _counter. The
                        // counter keeps two events in the same second from sharing a name.
                        var eventname = $"{it.VaEventType}{UtilsCommon.DateTimeEx.GetPosix(DateTime.UtcNow)} {_counter}";

                        var eventModel = new EventModel
                        {
                            EventName = eventname,
                            EventFrameId = cnt,
                            Object = obj,
                            Rule = rule,
                            EventType = it.VaEventType,

                            Origin = getOrigin(meta, it.ObjectId),

                            SubOrigin = getVehicleType(meta, it.ObjectId),

                            Description = it.Description,

                            EventTime = it.Time,

                            EventTimestamp = it.Timestamp,

                            Number = GetNumber(meta, it.ObjectId)
                        };
                        return eventModel;
                    })
                    .ToArray();

                // Reports one counter per rule id, leaving out PA rules. A repeated id keeps its
                // first counter.
                counters = meta.VaRules?
                    .Where(i => i.RuleType != VARule.RuleTypes.PA)
                    .Select(i => new GuidIntModel(i.Id, i.Counter))
                    .DistinctBy(i => i.Id)
                    .ToArray();

                // Missing rules give an empty counter array instead of null.
                if (counters == null)
                    counters = new GuidIntModel[0];
            }
            catch (Exception e)
            {
                Loggers.LoggerEx.Log(e);
            }

            var result = new EventModelsCollection
            {
                Counters = counters,
                Events = events
            };

            return result;
        }

        /// <summary>
        /// Loads vaconfig.xml from channelDir/Analytics, writing a default file when it is missing
        /// or unreadable, and replaces CyviviaModule along with all of its subscriptions. Failures are
        /// only logged, which leaves _initialized and the previous module as they were.
        /// </summary>
        private void Init(string channelDir)
        {
            try
            {
                var analiticsConfigPath = Path.Combine(channelDir, "Analytics");
                // Creates the Analytics folder if it is missing, so the default config can be
                // written there.
                Directory.CreateDirectory(analiticsConfigPath);

                _vaConfigFile = Path.Combine(analiticsConfigPath, "vaconfig.xml");
                var config = DeserializeConfig(_vaConfigFile);

                // A missing or unreadable file is replaced on disk by the default config. A config
                // that loads is refreshed instead.
                if (config == null)
                {
                    config = VaConfig.CreateDefault();
                    SerializeConfig(config, _vaConfigFile);
                }
                else config.Refresh();

                config.SetDirectories(analiticsConfigPath);

                // The previous module and its subscriptions are disposed before the new one is
                // built, so the two never run side by side.
                _cyviviaDisposable.Disposable = null;

                var disposable = new CompositeTrack();

                _cyviviaDisposable.Disposable = disposable;

                CyviviaModule = disposable.AddNew(new CyviviaModule(config, Id));

                // Set before the subscriptions below. A failure after this point still leaves the
                // new module in place and initialized.
                _initialized = true;

                // Points metadata subscribers at the new module straight away.
                StartMetadate();

                CyviviaModule.Config.ObserveAnalytcsEnabled.Subscribe(i =>
                {
                    Loggers.LoggerEx.Log($"{Environment.NewLine}Reset analytics      ObserveAnalytcsEnabled{Environment.NewLine}");

                    _subjResetAnalytics.OnNext(Unit.Default);

                    // The enabled flag switches the metadata source between live output and an
                    // empty placeholder.
                    if (i) StartMetadate();
                    else StopMetadate();
                },
                e => Loggers.LoggerEx.Log(e),
                disposable);

                CyviviaModule.Config.ObserveActivePreset.Subscribe(i =>
                {
                    Loggers.LoggerEx.Log($"{Environment.NewLine}Reset analytics      ObserveActivePreset{Environment.NewLine}");

                    _subjResetAnalytics.OnNext(Unit.Default);
                },
                e => Loggers.LoggerEx.Log(e),
                disposable);

                // These pushes move the presets and active preset observers onto the new module.
                _subjPresetsCollection.OnNext(CyviviaModule.Config.ObservePresetsCollection);

                _subjActivePreset.OnNext(CyviviaModule.Config.ObserveActivePreset);

                Loggers.LoggerEx.Log($"{Environment.NewLine}Reset analytics      INIT{Environment.NewLine}");

                _subjResetAnalytics.OnNext(Unit.Default);
            }
            catch (Exception e)
            {
                Loggers.LoggerEx.Log(e);
            }
        }

        /// <summary>
        /// Replaces the metadata source with a single empty batch. Subscribers then see one empty
        /// event collection and nothing more until StartMetadate.
        /// </summary>
        private void StopMetadate()
        {
            _subjMetadata.OnNext(
                Observable.Return(new VAMetadata(new VAObject[0],
                new VARule[0],
                new VAEvent[0])));
        }

        /// <summary>
        /// Points the metadata source at the module's live stream. A module must already be set.
        /// </summary>
        private void StartMetadate()
        {
            _subjMetadata.OnNext(
                CyviviaModule.ObserveMetadata);
        }

        /// <summary>
        /// Errors are logged together with the target path and never thrown, so callers cannot tell
        /// whether the write succeeded.
        /// </summary>
        private void SerializeConfig(VaConfig config, string vaConfPath)
        {
            try
            {
                config.Serialize(vaConfPath);
            }
            catch (Exception e)
            {
                Loggers.LoggerEx.Log(e, "path: "+ vaConfPath);
            }
        }

        /// <summary>
        /// Returns null when the file is absent or fails XML deserialization. Init treats both
        /// cases by writing a default config.
        /// </summary>
        private VaConfig DeserializeConfig(string vaConfPath)
        {
            if (!File.Exists(vaConfPath)) return null;

            VaConfig result = null;

            try
            {
                using (FileStream fileStream = File.OpenRead(vaConfPath))
                {
                    XmlSerializer xmlSerializer =
                        new XmlSerializer(typeof(VaConfig));

                    result = (VaConfig)xmlSerializer.Deserialize(fileStream);
                }
            }
            catch (Exception e)
            {
                Loggers.LoggerEx.Log(e);
            }

            return result;
        }

        /// <summary>
        /// Copies a tripwire into a TripWireModel. A null points list stays null.
        /// </summary>
        private TripWireModel ConvertTripWire(TripwireOnvif it)
        {
            var id = it.id;
            var guid = it.guid;
            var name = it.name;
            var points = it.points?.Select(p =>
                                new PointModel(p.X, p.Y))
                                .ToArray();
            return new TripWireModel(id, guid, name, points, it.direction);
        }

        /// <summary>
        /// Wraps the native frame pointer and runs it through the module. The output frame is not
        /// used.
        /// </summary>
        private void RunAnalytics(IntPtr input)
        {
            IFrame outFram = null;

            var inFrame = new Frame1(input);

            CyviviaModule.NextFrame(inFrame, out outFram);
        }

        #endregion private methods

        /// <summary>
        /// Disposes the module, the statistics and the subscriptions through the composite. Errors
        /// are sent to the log.
        /// </summary>
        public void Dispose()
        {
            _disposables.Dispose(e => Loggers.LoggerEx.Log(e));
        }
    }
}
