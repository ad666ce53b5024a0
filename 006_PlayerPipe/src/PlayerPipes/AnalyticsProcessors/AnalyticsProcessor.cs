/*
 * Wraps a per-channel video analytics module so frames, preset and model edits, and the UI can all
 * use it. One recursive reader/writer lock guards the module: NewFrame takes the shared lock for
 * each frame, and every other operation takes the exclusive one. Init builds a fresh module from
 * the stored config and pushes its streams into replay subjects. Subscribers use Switch on these
 * subjects, so they subscribe once and move to each new module without subscribing again. Edits go
 * to the live module; AddPreset and SaveConfig write it back through the config repository.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Windows.Media.Imaging;
using VeldaNia.Config;
using Ixnotro.Common;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Models;
using Ixnotro.Core.Configs;
using Ixnotro.Storage.Configs;
using Ffmpeg;
using Player.Contracts;
using Player.Interfaces;
using Player.Playback;
using UtilsCommon;
using UtilsDisposables;
using VAnalytics.Config;
using VAnalytics.CYVIVIA;
using VAnalytics.CYVIVIA.Flow;
using VAnalytics.CYVIVIA.VaConfig;
using VAnalytics.Types;
using AnalyticsConfig = VAnalytics.CYVIVIA.VaConfig.VaConfig;
using IFrame = Player.Interfaces.IFrame;
using VAPreset = VAnalytics.CYVIVIA.VaConfig.VaPreset;
using VaPresetModel = VAnalytics.CYVIVIA.VaConfig.VaPresetModel;
using static Loggers.LoggerEx;
using static Loggers.Logger;
using Loggers;

namespace Player.Pipe.PlayerPipes.AnalyticsProcessors
{
    public partial class AnalyticsProcessor : VAnalytics.CYVIVIA.IVaModule, IFrameProcessor, IDisposable
    {
        private readonly string Id;
        private readonly ChannelStatisticsConfigManager _statConfManager;
        private readonly string _vaConfigPath;
        private readonly AnalyticsConfigRepository _configRepo;
        private readonly SynchronizationContext _uiContext;
        private AnalytisModelExtensions _modelExtension;
        private              ConvertMetadataManager _convertManager;
        /// <summary>
        /// Signals consumers that analytics state was reset. Init and the module's enabled and
        /// active-preset streams raise it, and it replays the last signal to late subscribers.
        /// </summary>
        private              ISubject<Unit>               _subjResetAnalytics      = new ReplaySubject<Unit>(1);
        private              MetadataEventConverter       _eventConverter          = new MetadataEventConverter();
        /// <summary>
        /// Each Init pushes the new module's presets stream here. ObservePresetsCollection switches
        /// to it, so subscribers follow the current module.
        /// </summary>
        private readonly     ISubject<IObservable<VaPresetModel[]>> _subjPresetsCollection = new ReplaySubject<IObservable<VaPresetModel[]>>(1);
        private readonly     ISubject<IObservable<VaPresetModel>>   _subjActivePreset      = new ReplaySubject<IObservable<VaPresetModel>>(1);
        /// <summary>
        /// Holds the current metadata source: the module's live stream, or a single empty value
        /// after analytics is disabled.
        /// </summary>
        private readonly     ReplaySubject<IObservable<VAMetadata>> _subjMetadata          = new ReplaySubject<IObservable<VAMetadata>>(1);
        private readonly     ISubject<AnalyticsModel>               _subjAnalyticsModel      = new ReplaySubject<AnalyticsModel>(1);
        /// <summary>
        /// A plain subject, so a subscriber only sees heatmaps published after it subscribes.
        /// </summary>
        private readonly     Subject<HeatMapModel>          _subjHeatmap   = new Subject<HeatMapModel>();
        /// <summary>
        /// Recursion is required: the constructor runs Init under the write lock, Init calls
        /// GetAnalyticsModel, and AddPreset calls SaveConfig, and each of these takes the write
        /// lock again.
        /// </summary>
        private readonly ReaderWriterLockSlim _rwLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        public IObservable<AnalyticsModel>        ObserveAnalyticsModel   => _subjAnalyticsModel;
        public IObservable<Unit>                  ObserveAnalyticsReset   => _subjResetAnalytics;
        public IObservable<VAMetadata>            ObserveMetadata         => ObservwMetadata;
        /// <summary>
        /// Each read of this property builds a new shared pipeline that converts raw metadata into
        /// event collections.
        /// </summary>
        public IObservable<EventModelsCollection> ObserveEvents           => ObservwMetadata
            .Select(_eventConverter.Convert, e => Log(e)).Share();
        public IObservable<HeatMapModel>          ObserveHeatmap          => _subjHeatmap;
        public IObservable<VaPresetModel[]>       ObservePresetsCollection => _subjPresetsCollection.Switch();
        /// <summary>
        /// The preset type is looked up on whichever module is current when each preset value
        /// arrives.
        /// </summary>
        public IObservable<PresetDescription>     ObserveActivePreset      => _subjActivePreset.Switch().Select(i => new PresetDescription(i, CyviviaModule.GetPresetType(i.Preset)), e => Log(e)).Share();
        private IObservable<VAMetadata> ObservwMetadata               => _subjMetadata.Switch().Share();
        private readonly CompositeTrack               _disposables     = new CompositeTrack();
        /// <summary>
        /// Owns the current module and its subscriptions. Assigning a new value disposes the
        /// previous module, which is how Init and DeleteChannel tear it down.
        /// </summary>
        private readonly SerialTrack                  _cyviviaDisposable   = new SerialTrack();
        private CyviviaModule CyviviaModule { get; set; }

        /// <summary>
        /// Frame counter used by NewFrame to apply the configured frame skip.
        /// </summary>
        private              int                      _cnt;
        /// <summary>
        /// Set once Init has built a module. NewFrame ignores frames until then.
        /// </summary>
        private volatile bool                         _initialized;

        /// <summary>
        /// Captures the calling thread's synchronization context so statistics restarts run on that
        /// context. It builds the module before creating the metadata converter, which reads the
        /// active preset stream.
        /// </summary>
        public AnalyticsProcessor(string id, IObservable<bool> obsHistogramDisabled)
        {
            _uiContext = SynchronizationContext.Current;

            Id = id;
            _vaConfigPath = ChannelConfigManager.GetVaConfigDir(id);
            _configRepo = new AnalyticsConfigRepository(_vaConfigPath);
            _modelExtension = new AnalytisModelExtensions(_vaConfigPath);

            _disposables.Add(_cyviviaDisposable);

            _statConfManager = _disposables.AddNew(ChannelStatisticsConfigManager.Get(id));
            // Holds the running statistics. Replacing or clearing it stops the previous run.
            var statisticsDisposable = _disposables.AddNew(new SerialTrack());
            _rwLock.EnterWriteLock();
            try
            {
                // Init reports failures only through the log, so construction finishes even when
                // the config or module cannot be loaded.
                Init();
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }

            _convertManager = _disposables.AddNew(new ConvertMetadataManager(Id, ObserveActivePreset, this));

            // The first combined value always restarts statistics. Later values restart it only
            // when the statistics config or histDisabled actually changed.
            bool? lastHistDisabled = null;
            // The two streams are combined, so nothing starts until both the statistics config and
            // the histogram flag have produced a value.
            _statConfManager.ObserveConfig.CombineLatest(obsHistogramDisabled, (stat, histDisabled) => new { stat, histDisabled })
                .ObserveOnSafe(_uiContext)
                .DoSafe(i=> Loggers.LoggerEx.LogDebug1(Environment.NewLine + $"Histogram disabled: {i}"), e=> Log(e))
                .DoOnce(it =>
                    {
                        lastHistDisabled = it.histDisabled;
                        // Clearing first stops any earlier run; when histograms are disabled, no
                        // new run is started.
                        statisticsDisposable.Disposable = null;
                        if (it.histDisabled == false)
                        {
                            statisticsDisposable.Disposable = RunStatistics(it.stat.Current);
                        }
                    
                }, e=> Log(e))
                .Skip(1)
                .Subscribe(it =>
                    {
                        if (it.stat.Current != it.stat.Previous || it.histDisabled != lastHistDisabled)
                        {
                            lastHistDisabled = it.histDisabled;
                            statisticsDisposable.Disposable = null;
                            if (it.histDisabled == false)
                            {
                                statisticsDisposable.Disposable = RunStatistics(it.stat.Current);
                            }
                        }
                    }, e => Log(e),
                    _disposables);
        }

        /// <summary>
        /// "AiUniversalPreset" falls back to "DefaultPreset" when the module reports no AI support.
        /// The config is not saved here.
        /// </summary>
        public void SetPresets(string Name)
        {
            _rwLock.EnterWriteLock();
            try
            {
                var b = CyviviaModule.GetAiSupported();
                if ("AiUniversalPreset" == Name && !b)
                    Name = "DefaultPreset";
                CyviviaModule.Config.ActivatePreset(Name);
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Replacing the model invalidates the accumulated track map and heatmap, so both are
        /// reset. The UI is notified after the lock is released.
        /// </summary>
        public void SetModel(VAnalytics.CYVIVIA.Model.ModelOnvif model)
        {
            _rwLock.EnterWriteLock();
            try
            {
                CyviviaModule.Model = model;
                CyviviaModule.ResetTrackMap();
                CyviviaModule.ResetHeatmap();
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }

            NotifyUi();
        }


        /// <summary>
        /// Replaces the preset list and activates the one marked Default, or passes null if none is
        /// marked. If the enabled state must change, the module is rebuilt from the stored config
        /// and the presets are applied again before enabling.
        /// </summary>
        public void SetPresetsAndEnable(VaPresetModel[] presets, bool v)
        {
            _rwLock.EnterWriteLock();
            try
            {
                CyviviaModule.Config.SetPresets(presets);
                var pre = presets.FirstOrDefault(i => i.Default);
                CyviviaModule.Config.ActivatePreset(pre);

                if (CyviviaModule.Config.Enabled != v)
                {
                    // Init replaces the module and reloads the stored config, which discards the
                    // presets just set. They are reapplied on the following lines.
                    Init();
                    CyviviaModule.Config.SetPresets(presets);
                    CyviviaModule.Config.ActivatePreset(pre);
                    CyviviaModule.Config.EnableAnlytics(v);
                }
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }

            NotifyUi();
        }

        /// <summary>
        /// GetAnalyticsModel takes the lock itself, so callers call this only after releasing
        /// theirs.
        /// </summary>
        private void NotifyUi()
        {
            AnalyticsModel m = null;
            m = GetAnalyticsModel();
            // A null model means building it failed and was already logged, so nothing is
            // published.
            if (m == null) return;


            LoggerEx.Log(Environment.NewLine + "Set analytics model");

            _subjAnalyticsModel.OnNext(m);
        }

        public PresetTypes GetPresetType(VAPreset preset)
        {
            PresetTypes res = PresetTypes.Unknown;
            _rwLock.EnterWriteLock();
            try
            {
                res = CyviviaModule.GetPresetType(preset);
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }

            return res;
        }

        public void SetPresetValue(VAPreset preset, PresetValueModel[] values)
        {
            _rwLock.EnterWriteLock();
            try
            {
                CyviviaModule.SetPresetValue(preset, values);
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Reads the active preset before GetPresetType takes the lock.
        /// </summary>
        public PresetTypes GetActivePresetType()
        {
            return GetPresetType(CyviviaModule.Config.ActivePreset);
        }

        public bool GetAiSupported()
        {
            var res = false;
            _rwLock.EnterWriteLock();
            try
            {
                res = CyviviaModule.GetAiSupported();
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }

            return res;
        }

        public bool GetAiEnabled()
        {
            var res = false;
            _rwLock.EnterWriteLock();
            try
            {
                res = CyviviaModule.GetAiEnabled();
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }
            LoggerEx.Log($"{Environment.NewLine}Is Ai enabled: {res}");
            return res;
        }

        public bool GetEnableAnlytics()
        {
            var res = false;
            _rwLock.EnterWriteLock();
            try
            {
                res = CyviviaModule.Config.Enabled;
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }
            return res;
        }

        public VAnalytics.CYVIVIA.Model.ModelOnvif GetModel()
        {
            VAnalytics.CYVIVIA.Model.ModelOnvif model = null;
            _rwLock.EnterWriteLock();
            try
            {
                model =  CyviviaModule.Model;
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }

            return model;
        }

        public void EnableAnlytics(bool v)
        {
            _rwLock.EnterWriteLock();
            try
            {
                if (CyviviaModule.Config.Enabled == false)
                    Init();
                CyviviaModule.Config.EnableAnlytics(v);
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Adds an external preset file under a name made unique among the existing presets, then
        /// saves the config.
        /// </summary>
        public void AddPreset(string path, string name)
        {
            _rwLock.EnterWriteLock();
            try
            {
                var c = 1;
                var baseName = name;
                // Suffixes start at 1. With "Zone" and "Zone 1" present, the loop tries "Zone 1"
                // and then settles on "Zone 2".
                while (CyviviaModule.Config.Presets.Any(i => i.Name == name))
                {
                    name = $"{baseName} {c}";
                    c++;
                }
                var p1 = new VAPreset
                         {
                             Default = false,
                             Name = name,
                             Filename = path,
                             External = true
                         };
                var presetModel = new VaPresetModel(p1, PresetDefines.GetOrder(p1.Name));
                CyviviaModule.Config.AddPreset(presetModel);
                // Reenters the write lock already held here, which the recursive lock policy
                // allows.
                SaveConfig();
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Orientation depends only on the preset name. The file name is logged but not used, and
        /// no lock is taken.
        /// </summary>
        public PresetOrientations GetPresetOrientation(VAPreset preset)
        {
            Loggers.LoggerEx.LogDebug1(preset.Name + "  " + preset.Filename);
            return PresetDefines.GetOrientation(preset.Name);
        }

        public Property GetPresetValue(VAPreset preset, string name, VAnalyticsConfigModel conf)
        {
            _rwLock.EnterWriteLock();
            try
            {
                return CyviviaModule.GetPresetValue(preset, name, conf);
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Disposes the module under the lock before deleting its config directory. Any failure is
        /// logged and not rethrown.
        /// </summary>
        public void DeleteChannel()
        {
            try
            {
                _rwLock.EnterWriteLock();
                try
                {
                    _cyviviaDisposable.Disposable = null;
                }
                finally
                {
                    _rwLock.ExitWriteLock();
                }

                var dir = new DirectoryInfo(_vaConfigPath);
                if (dir.Exists)
                {
                    IOExtensions.DeleteAll(dir, e => Log(e));
                }
            }
            catch (Exception e)
            {
                Log(e);
            }
        }

        /// <summary>
        /// Returns null when the module is missing or analytics is disabled. Otherwise it takes the
        /// accumulated heatmap and resets it, so each call returns only what gathered since the
        /// previous collection.
        /// </summary>
        public HeatMapModel GetHeatMap()
        {
            HeatMap heatmap = null;
            LoggerEx.Log("Collect heatmap");
            _rwLock.EnterWriteLock();
            try
            {
                if (!(CyviviaModule?.Config.Enabled ?? false))
                {
                    LoggerEx.Log($"(CyviviaModule?.Config.Enabled ?? false" +
                        $"  CyviviaModule == null ? {CyviviaModule == null}" +
                        $"   CyviviaModule?.Config.Enabled? {CyviviaModule?.Config.Enabled}     skip");
                    return null;
                }
                heatmap = CyviviaModule?.GetHeatmap();
                CyviviaModule?.ResetHeatmap();
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }
            
            if (heatmap != null)
                return new HeatMapModel()
                {
                    Width = heatmap.Width,
                    Height = heatmap.Height,
                    Cells = heatmap.Cells?.ToArray()
                };
            return null;
        }

        /// <summary>
        /// Returns null when the module is missing or analytics is disabled.
        /// </summary>
        public BitmapSource GetTrackMap()
        {
            BitmapSource res = null;
            _rwLock.EnterWriteLock();
            try
            {
                if (!(CyviviaModule?.Config.Enabled ?? false))
                {
                    return null;
                }
                res = CyviviaModule?.GetTrackMap();
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }

            return res;
        }

        public void ResetTrackMap()
        {
            _rwLock.EnterWriteLock();
            try
            {
                if (!(CyviviaModule?.Config.Enabled ?? false))
                    return;
                CyviviaModule?.ResetTrackMap();
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Unlike the track map and heatmap calls, this one does not check the enabled flag.
        /// </summary>
        public void ResetHistograms()
        {
            _rwLock.EnterWriteLock();
            try
            {
                CyviviaModule?.ResetHistograms();
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Rebuilds the module from the stored config, dropping any unsaved changes held by the
        /// current module.
        /// </summary>
        public void ResetAnalytics()
        {
            _rwLock.EnterWriteLock();
            try
            {
                Init();
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }
        }

        public void SaveConfig()
        {
            _rwLock.EnterWriteLock();
            try
            {
                _configRepo.Save(CyviviaModule.Config);
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Returns null when no module exists. The preset name is null when no preset is active.
        /// </summary>
        public PresetModel GetPresetModel()
        {
            PresetModel res = null;
            _rwLock.EnterWriteLock();
            try
            {
                var m = CyviviaModule;
                if (m == null)
                    return null;

                var support = m.GetAiSupported();
                Loggers.LoggerEx.LogDebug1($"cyviviaModue.GetAiSupported()    ==     {support}");
                var type = m.GetPresetType(m.Config.ActivePreset);
                res = new PresetModel(m.Config.ActivePreset?.Name, type, support);
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }

            return res;
        }

        /// <summary>
        /// Applies the UI model onto the module's current model object. SetModel then resets the
        /// track map and heatmap and republishes to the UI. Failures are logged.
        /// </summary>
        public void SetAnalyticsModel(AnalyticsModel model)
        {
            try
            {
                VAnalytics.CYVIVIA.Model.ModelOnvif m = null;
                _rwLock.EnterWriteLock();
                try
                {
                    m = CyviviaModule.Model;
                    _modelExtension.SetModel(model, m);
                }
                finally
                {
                    _rwLock.ExitWriteLock();
                }

                // Runs after the lock is released, because SetModel takes it again and also
                // notifies the UI.
                SetModel(m);
            }
            catch (Exception e)
            {
                Log(e);
            }
        }

        /// <summary>
        /// Builds the UI model from the module's model, active preset and enabled flag. Failures
        /// inside are logged and give null.
        /// </summary>
        public AnalyticsModel GetAnalyticsModel()
        {
            AnalyticsModel res = null;
            _rwLock.EnterWriteLock();
            try
            {
                var model = CyviviaModule.Model;
                try
                {
                    var activePreset = CyviviaModule.Config.ActivePreset;
                    var type = CyviviaModule.GetPresetType(activePreset);
                    // Overhead presets get top-view markers; every other orientation gets tiled
                    // markers.
                    var orientation = GetPresetOrientation(activePreset) == PresetOrientations.Overhead
                        ? MarkerTypes.Top
                        : MarkerTypes.Tiled;

                    LineModel l = null;
                    // The horizontal marker line is optional and stays null when the model has no
                    // marker line.
                    if (model?.HorizontalMarker?.Line != null)
                    {
                        var p1 = new PointModel(model.HorizontalMarker.Line.P1.X, model.HorizontalMarker.Line.P1.Y);
                        var p2 = new PointModel(model.HorizontalMarker.Line.P2.X, model.HorizontalMarker.Line.P2.Y);
                        l = new LineModel(p1, p2);
                    }
                    
                    var enabled = CyviviaModule.Config.Enabled;
                    res =  _modelExtension.GetModel(model, enabled, l, type,
                        orientation);
                }
                catch (Exception e)
                {
                    Log(e);
                }
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }
        
            return res;
        }

        /// <summary>
        /// Called for every frame and takes only the shared lock, so concurrent callers are not
        /// serialized with each other. It returns false only when no module exists. Processing
        /// errors go to onErr and do not change the result.
        /// </summary>
        public bool NewFrame(IntPtr input, Action<Exception> onErr)
        {
            var res = true;
            _rwLock.EnterReadLock();
            try
            {
                res = CyviviaModule != null;
                try
                {
                    if (_initialized)
                    {
                        if (CyviviaModule?.Config.Enabled ?? false)
                        {
                            var s = CyviviaModule.Config.Skip;
                            // The configured skip value s means analytics runs on one frame in
                            // every s+1. For example, with s = 2 the counter goes 0→1, 1→2, 2→0
                            // across three frames, and only the frame at 0 is analyzed. With s = 0
                            // every frame is analyzed.
                            if (_cnt == 0)
                            {
                                RunAnalytics(input, _convertManager.GetConvertParams());
                                if (s > 0)
                                    _cnt++;

                            }
                            else
                            {
                                if (_cnt >= s)
                                {
                                    _cnt = 0;
                                }
                                else
                                    _cnt++;
                            }
                        }

                    }
                }
                catch (Exception e)
                {
                    onErr(e);
                }
            }
            finally
            {
                _rwLock.ExitReadLock();
            }

            return res;
        }

        /// <summary>
        /// Ignores the tick. Because it calls GetHeatMap, each collection also clears the
        /// accumulated heatmap.
        /// </summary>
        private HeatMapModel CollectHeatMap(long tick)
        {
            return GetHeatMap();
        }

        /// <summary>
        /// Sets the heatmap grid size from the statistics config's X and Y cell counts.
        /// </summary>
        private void SetHeatMapSettings(StatisticsConfigModel conf)
        {
            _rwLock.EnterWriteLock();
            try
            {
                CyviviaModule?.SetHeatmapConf(conf.HeatMap.XCells, conf.HeatMap.YCells);
            }
            finally
            {
                _rwLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Callers hold the write lock. Clearing the serial track disposes the previous module and
        /// its subscriptions before a new one is created from the loaded or newly created config.
        /// </summary>
        private void Init()
        {
            try
            {
                var conf = _configRepo.LoadOrCreate();
                _cyviviaDisposable.Disposable = null;
                var comp = new CompositeTrack();
                _cyviviaDisposable.Disposable = comp;
                CyviviaModule = comp.AddNew(new CyviviaModule(conf, Id));
                // Publishes the new module's model right away so the UI reflects the reloaded
                // config.
                var model = GetAnalyticsModel();
                if (model != null)
                {
                    _subjAnalyticsModel.OnNext(model);

                }
                // Set before metadata starts, so NewFrame begins feeding frames to the new module.
                _initialized = true;
                StartMetadata();
                // These subscriptions are added to the module's composite, so they end when the
                // module is replaced.
                CyviviaModule.Config.ObserveAnalytcsEnabled
                    .Subscribe(i =>
                    {
                        LoggerEx.LogDebug1("Reset analytics      ObserveAnalytcsEnabled");
                        _subjResetAnalytics.OnNext(Unit.Default);



                        if (i)
                            StartMetadata();
                        else
                            StopMetadate();
                    }, e => Log(e), comp);
                CyviviaModule.Config.ObserveActivePreset
                    .Subscribe(i =>
                    {
                        LoggerEx.LogDebug1("Reset analytics      ObserveActivePreset");
                        _subjResetAnalytics.OnNext(Unit.Default);
                    }, e => Log(e), comp);
                // Points the switched preset streams at the new module and ends those that
                // followed the old one.
                _subjPresetsCollection.OnNext(CyviviaModule.Config.ObservePresetsCollection);
                _subjActivePreset.OnNext(CyviviaModule.Config.ObserveActivePreset);
                // Signals a reset once more after rebuilding, even when neither the enabled flag
                // nor the active preset changed.
                _subjResetAnalytics.OnNext(Unit.Default);

            }
            catch (Exception e)
            {
                Log(e);
            }
        }

        /// <summary>
        /// Replaces the live stream with one empty metadata value, so subscribers see no objects,
        /// rules or events after analytics is disabled.
        /// </summary>
        private void StopMetadate()
        {
            _subjMetadata.OnNext(Observable.Return(
                new VAMetadata(new VAObject[] { }, new VARule[] { }, new VAEvent[] { })));
        }

        /// <summary>
        /// Reads CyviviaModule, so this requires that Init has already created the module.
        /// </summary>
        private void StartMetadata()
        {
            _subjMetadata.OnNext(CyviviaModule.ObserveMetadata);
        }

        /// <summary>
        /// Wraps the native frame pointer and hands it to the module with the current conversion
        /// parameters. The output frame is not used.
        /// </summary>
        private void RunAnalytics(IntPtr input, Garlebex.VaCommon.ConvertData convertData)
        {
            IFrame res = null;
            var f = new Frame1(input);

            CyviviaModule.NextFrame(f, out res, convertData);
        }

        /// <summary>
        /// Disposes the tracked members first, including the module, the statistics run, the
        /// converter and the subscription. The lock is disposed last, after nothing else needs it.
        /// </summary>
        public void Dispose()
        {
            _disposables.Dispose(e => Log(e));
            _rwLock.Dispose();
        }
    }
}
