/*
 * Builds the statistics page for one video channel and wires it to storage and the engine. The
 * constructor wraps a StatisticsControl in a HeaderedContentControl. Start creates a per-call
 * disposable scope and gathers stream sources: channel name, stored rules, query results,
 * snapshots, track maps and config. It hands these to a StatisticsViewModel, which becomes the
 * control's DataContext. Each request the view model emits is routed by Match to a handler that
 * calls the engine, runs a background storage query, exports CSV or edits chart config. The
 * handlers here return null, and the final Where drops null results.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Ixnotro.Common.Configs;
using Ixnotro.Common.Models;
using Ixnotro.Common.Records;
using Ixnotro.Common.Types;
using Ixnotro.Common.Ui.Interfaces;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Core.Interfaces;
using Ixnotro.Storage.Configs;
using Ixnotro.Storage.Interfaces;
using Ixnotro.Storage.Interfaces.Types;
using Ixnotro.Storage.Ui.Statistics.ViewModels;
using Ixnotro.Storage.Ui.Statistics.Views;
using Loggers;
using PerChannelDialog;
using UtilsCommon;
using UtilsDisposables;

namespace Ixnotro.Storage.Ui.Statistics;

public class StatisticsPresenter : IModulePresenter, IDisposable
{
    /// <summary>
    /// Root of all per-Start scopes; Dispose tears down every scope still held here.
    /// </summary>
    private readonly CompositeTrack _disposables = new CompositeTrack();
    private readonly IStorageProvider _storageProvider;
    private readonly ILorvetiaEngine _engine;
    private readonly StatisticsControl _control;

    private readonly IVideoChannel _chan;
    /// <summary>
    /// Id.Value is the string that engine snapshot and track-map items are matched against.
    /// </summary>
    public Id<ICoreChannelConfigModel> Id { get; }
    public FrameworkElement View { get; private set; }

    public StatisticsPresenter(
        IVideoChannel chan,
        ILorvetiaEngine engine,
        IStorageProvider storProvider)
    {
        _chan = chan;
        Id = chan.Id;
        _storageProvider = storProvider;
        _engine = engine;

        // View must stay this HeaderedContentControl, because the name stream below casts View
        // back to it to set the Header.
        var wrap = new HeaderedContentControl();
        _control = new StatisticsControl();
        wrap.Content = _control;
        View     = wrap;
    }

    public IObservable<Unit?> Start(IContentPresenter iPresenter)
    {
        // Scope for everything one Start call creates; it is removed from _disposables when the
        // returned stream finishes.
        var disp = _disposables.AddNew(new CompositeTrack());

        // Captured by the snapshot callback below, which overwrites them with the size of each
        // decoded frame.
        int snapWidth = 0, snapHeight = 0;

        // Both config managers are added to the per-start scope, so they live only as long as this
        // Start call.
        var statConfManager = disp.AddNew(
            ChannelStatisticsConfigManager.Get(Id.Value));

        var evidenceManager =
            disp.AddNew(StorageConfigManager.Get());

        // ObserveOn uses the calling thread's context, so Start is expected to run on the UI
        // thread for the Header assignment to be valid.
        var name = _chan.ObserveName
            .ObserveOn(SynchronizationContext.Current)
            .Select(it =>
            {
                ((HeaderedContentControl)View).Header = it;
                return it;
            });

        // Take(1) passes only the first rule set storage reports, marshalled to the UI context.
        var rulesStored = _storageProvider
            .GetStoredRules(Id.Value)
            .Take(1)
            .ObserveOnSafe(SynchronizationContext.Current);

        // Each filter run pushes a new event query here, and Switch drops the previous query, so
        // results from an older filter stop reaching the view once a newer one is pushed.
        var subjEvents =
            new Subject<IObservable<StorageEventModel[]>>();

        var logU =
            subjEvents
            .Switch()
            .ObserveOnSafe(SynchronizationContext.Current);

        // Same Switch pattern as the events: each filter run replaces the previous histogram
        // query.
        var subjHistograms =
            new Subject<IObservable<Communication.Common.Types.ZoneHistogram[]>>();

        var histograms =
            subjHistograms
                .Switch()
                .ObserveOnSafe(SynchronizationContext.Current);

        var snap =
            new Subject<IObservable<BitmapData>>()
                .Switch()
                .ObserveOnSafe(SynchronizationContext.Current);

        var engCh = _engine.GetVideoChannel(Id);
        // Keeps only snapshots whose ChannelId text equals Id.Value; errors thrown in the callback
        // are logged by the second delegate.
        var snapshot = engCh.ObserveSnapshot
            .Where(it => it.ChannelId.ToString() == Id.Value)
            .DoSafe(model =>
                {
                    // With BitmapCacheOption.OnLoad the decoder reads all the pixels at
                    // construction, so the stream can be closed when the using block ends.
                    using (var ms = new MemoryStream(model.Value))
                    {
                        // Create a BitmapFrame from the in-memory JPEG bytes
                        var decoder = new JpegBitmapDecoder(ms,
                            BitmapCreateOptions.PreservePixelFormat,
                            BitmapCacheOption.OnLoad);

                        var frame = decoder.Frames[0];
                        // A frozen frame is immutable and can be read from threads other than the
                        // one that decoded it.
                        frame.Freeze();

                        snapWidth = (int)frame.Width;
                        snapHeight = (int)frame.Height;
                    }

                    // Release runs only after decoding has finished with model.Value.
                    model.Release();
                },
                e => LoggerEx.Log(e));

        // Filtered the same way as snapshots, by comparing the string form of ChannelId with
        // Id.Value.
        var trackMap = engCh.ObserveTrackMap
            .Where(it => it.ChannelId.ToString() == Id.Value);

        // The evidence stream passes only changes, where Current differs from Previous, and maps
        // each change to its SnapshotPath.
        var viewModel = new StatisticsViewModel(
            Id,
            rulesStored,
            logU,
            histograms,
            snapshot,
            trackMap,
            snap,
            evidenceManager.ObserveConfig
                .Where(it => it.Current != it.Previous)
                .Select(it => it.Current.SnapshotPath),
            evidenceManager,
            statConfManager.ObserveConfig);

        this._control.DataContext = viewModel;

        // SerialTrack disposes its old value when a new one is assigned, so starting a filter
        // cancels the previous filter's token.
        var applyFilterDisp =
            disp.AddNew(new SerialTrack());
        // Match takes one delegate per request kind, in order; only the first kind yields
        // Unit.Default, so only it survives the trailing Where.
        return
            viewModel.Start(Id,
                    name,
                      evidenceManager
                        .ObserveConfig
                        .Select(i => i.Current))
                .Select(it => it.Match<Unit?>(
                            _ => Unit.Default,
                            RequestTrackMap,
                            ResetTrackMap,
                            RequestSnapshot,
                            model =>
                            {
                                // Each filter run gets its own token source, owned by
                                // applyFilterDisp until the next run or the end of the scope
                                // replaces it.
                                var cts = new CancellationTokenSource();
                                var tok = cts.Token;
                                applyFilterDisp.Disposable =
                                    Disposable.Create(() =>
                                    {
                                        cts.Cancel();
                                        cts.Dispose();
                                    });
                                // If the token is cancelled before the task starts, Task.Run does
                                // not run it. For filters A then B in quick succession, B's
                                // assignment cancels A, and A stops after pushing its events query
                                // without querying histograms.
                                Task.Run(() =>
                                {
                                    try
                                    {
                                        subjEvents.OnNext(
                                            _storageProvider.GetEvents(Id.Value,
                                                model.Value));
                                        if (tok.IsCancellationRequested)
                                        {
                                            return;
                                        }

                                        // The keys of SourceData become the source ids that
                                        // restrict the histogram query.
                                        var sourceIds = model.Value.SourceData
                                            .Select(i => i.Key)
                                            .ToArray();

                                        subjHistograms.OnNext(_storageProvider
                                            .GetZoneHistograms(Id.Value,
                                                model.Value.From,
                                                model.Value.To,
                                                sourceIds));
                                    }
                                    catch (Exception e)
                                    {
                                        // Exceptions are logged here, so the background task does
                                        // not fault and the Start stream keeps running.
                                        e.Log();
                                    }
                                }, tok);
                                // Returns null, so no item from this request reaches the caller.
                                return default;
                            },
                            dat => ExportUtil.ExportEventsToCsv(dat, _control),
                            dat => ExportUtil.ExportHistogramsToCsv(dat, _control),
                            ruleEvId => SetCharts(ruleEvId, statConfManager),
                            ruleEvId => ChangeChart(ruleEvId, statConfManager),
                            ruleEvId => RemoveChart(ruleEvId, statConfManager)
                        )
                )
                .FinallySafe(
                    () => _disposables.Remove(disp),
                    e => LoggerEx.Log(e))
                .Where(it => it.HasValue);
    }

    private Unit? RequestSnapshot(Id<ICoreChannelConfigModel> chan)
    {
        // Only asks the engine for a snapshot; the image arrives later through ObserveSnapshot.
        _engine.GetVideoChannel(chan).RequestSnapshot();
        return default;
    }

    private Unit? RequestTrackMap(Id<ICoreChannelConfigModel> chan)
    {
        // The resulting map arrives through the ObserveTrackMap stream filtered in Start.
        _engine.GetVideoChannel(chan).RequestTrackMap();
        return default;
    }

    private Unit? ResetTrackMap(Id<ICoreChannelConfigModel> chan)
    {
        _engine.GetVideoChannel(chan)
            .ResetTrackMap();

        // One-shot timer: Interval with Take(1) re-requests the track map once, 100 ms after the
        // reset, so the view receives a fresh map.
        Observable.Interval(
            TimeSpan.FromMilliseconds(100))
            .Take(1)
            .Subscribe(_ =>
            {
                _engine.GetVideoChannel(chan)
                    .RequestTrackMap();
            });
        return default;
    }
    
    private Unit? SetCharts(
        StatisticsChartLegendModel ruleEvId,
        ChannelStatisticsConfigManager statConfManager)
    {
        // Passes on a new legend model built from the four fields SourceId, SourceName, EventType
        // and Enabled.
        statConfManager.SetStatisticsCharts(
            new StatisticsChartLegendModel(
                ruleEvId.SourceId,
                ruleEvId.SourceName,
                ruleEvId.EventType,
                ruleEvId.Enabled));

        return default;
    }

    private Unit? ChangeChart(
        StatisticsChartLegendModel ruleEvId,
        ChannelStatisticsConfigManager statConfManager)
    {
        // Passes the legend model through unchanged to the config manager.
        statConfManager.ChangeStatisticsChart(ruleEvId);

        return default;
    }

    private Unit? RemoveChart(
        StatisticsChartLegendModel ruleEvId,
        ChannelStatisticsConfigManager statConfManager)
    {
        // Removal is handled by the config manager; this only forwards the legend model.
        statConfManager.RemoveStatisticsCharts(ruleEvId);

        return default;
    }

    /// <summary>
    /// Errors thrown while disposing the scopes are logged, not rethrown.
    /// </summary>
    public void Dispose() =>
        _disposables.Dispose(e => LoggerEx.Log(e));
    
}
