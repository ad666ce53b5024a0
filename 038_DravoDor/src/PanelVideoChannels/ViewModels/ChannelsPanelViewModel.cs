/*
 * Hosts a grid of per-channel video panels and turns layout changes and panel events into one
 * stream of layout results. Start merges streams for layout records, panel additions, removals and
 * drops, and events raised by the child panels. All of these lambdas share the captured layout and
 * models, which only the layout-record branch replaces. Each record is diffed against the current
 * panels, and ChangeVideoPanels then adds, removes or repositions VideoPanelViewModel instances.
 * Each child panel's subscription is kept under its channel id, and the whole set is disposed when
 * the merged stream finishes.
 */
using Ixnotro.Common.Models;
using Ixnotro.Common.Ui;
using Ixnotro.Core.Interfaces;
using Ixnotro.Core.Interfaces.Records;
using DravoDor.Configs;
using DravoDor.PanelVideoChannels.Models;
using DravoDor.Results;
using Result = DravoDor.Results.LayoutResults.Result;
using DravoDor.Utils;
using Loggers;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using DravoDor.PanelVideoChannels.ViewModels;

namespace DravoDor.PanelVideoChannels.ViewModels
{
    internal class ChannelsPanelViewModel : LyoutPanel
    {
        #region Private fields

        /// <summary>
        /// Highlight stream handed unchanged to every child VideoPanelViewModel created in
        /// ChangeVideoPanels.
        /// </summary>
        private readonly IObservable<ChanIdValueRecord<bool>> _observeHighlighted;

        /// <summary>
        /// These subjects carry events from child panels into the stream built by Start; only
        /// InsertViewModel pushes into them.
        /// </summary>
        private readonly Subject<UtilsCommon.Id<Ixnotro.Common.Types.ICoreChannelConfigModel>> _obsRemove = new Subject<UtilsCommon.Id<Ixnotro.Common.Types.ICoreChannelConfigModel>>();
        private readonly Subject<ChanIdValueRecord<Guid>> _obsShowVideoArchive = new Subject<ChanIdValueRecord<Guid>>();
        private readonly Subject<UtilsCommon.Id<Ixnotro.Common.Types.ICoreChannelConfigModel>> _obsFullscreen = new Subject<UtilsCommon.Id<Ixnotro.Common.Types.ICoreChannelConfigModel>>();
       
        /// <summary>
        /// Child panel subscriptions keyed by channel id; an entry is removed when its panel
        /// leaves, and the whole dictionary is disposed in Start's finally action.
        /// </summary>
        private readonly DisposableDictionary<UtilsCommon.Id<Ixnotro.Common.Types.ICoreChannelConfigModel>, IDisposable> _channelsDisp = new DisposableDictionary<UtilsCommon.Id<Ixnotro.Common.Types.ICoreChannelConfigModel>, IDisposable>();
        /// <summary>
        /// Source of channel objects; a panel is created only when it returns a channel for the id.
        /// </summary>
        private readonly ILorvetiaEngine _engine;

        #endregion Private fields

        #region Public Properties

        public ObservableCollection<VideoPanelViewModel> VideoPanels { get; }
        public IObservableCommand<DravoDor.Configs.PanelVideoChannelsConfig.VideoLayouts> ArrangeCommand { get; }
        public IObservableCommand<DropOnGridData> OnDropOnPanelCommand { get; }

        #endregion Public Properties

        #region Dependency Properties   

        /// <summary>
        /// Grid size, written from the current layout each time a layout record gets past the
        /// early-removal check in Start.
        /// </summary>
        public static readonly DependencyProperty ColumnsProperty = PropDpEx.Register<int>("Columns");
        public static readonly DependencyProperty RowsProperty = PropDpEx.Register<int>("Rows");   

        public int Columns
        {
            get { return (int)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        public int Rows
        {
            get { return (int)GetValue(RowsProperty); }
            set { SetValue(RowsProperty, value); }
        }

        #endregion Dependency Properties

        #region Public Methods

        public ChannelsPanelViewModel(ILorvetiaEngine engine, IObservable<ChanIdValueRecord<bool>> observeHighlighted)
        {
            ArrangeCommand = new SubjectCommand<DravoDor.Configs.PanelVideoChannelsConfig.VideoLayouts>();
            OnDropOnPanelCommand = new SubjectCommand<DropOnGridData>();           
            _observeHighlighted = observeHighlighted;
            _engine = engine;
            VideoPanels = new ObservableCollection<VideoPanelViewModel>();
        }

        /// <summary>
        /// Until the first accepted layout record, add, remove and drop requests work on the
        /// default layout and an empty model array.
        /// </summary>
        public IObservable<Result> Start(long ownerHandle, MenuItemModel[] items, IObservable<UtilsCommon.Id<Ixnotro.Common.Types.ICoreChannelConfigModel>> addUiPanel, IObservable<UtilsCommon.Id<Ixnotro.Common.Types.ICoreChannelConfigModel>> removeUiPanel, IObservable<Models.VideoChannelsPresenter.LayoutRecord> obsData)
        {
            // layout and models are captured by every lambda below, and only the layout-record
            // branch reassigns them, so the other branches see the values from the latest accepted
            // record.
            var layout = LayoutFactory.Instance.GetDefaultLayoutInfo();
            var models = new UiChannelConfigModel[0];
            var observeAddLayoutPanel = addUiPanel.Select(id => 
            {
                var data = new DropOnGridData(id);
                LayoutFactory.Instance.AddPanel(data, models, layout);
                return Result.SkipReturn();
            });    

            var observeRemoveLayoutPanel = removeUiPanel.Select(id =>
            {
                var data = new DropOnGridData(id);
                LayoutFactory.Instance.RemovePanel(id, models, layout);
                return Result.SkipReturn();
            });  

            var observeDropOnPanel = OnDropOnPanelCommand.Select(it => {
                LayoutFactory.Instance.AddPanel(it, models, layout);
                return Result.SkipReturn();
            }, e => LoggerEx.Log(e));

            // Records for which GetPanels returns null are dropped before any state changes.
            var observeVideoFrameLayoutResult = obsData.Where(it => LayoutFactory.Instance.GetPanels(it.Config) != null).Select(
               it => {
                   layout = LayoutFactory.Instance.GetLayoutInfo(it.Config);
                   var chanIds = it.VideoChannels.Select(i => i.Id).ToArray();                   
                   models = LayoutFactory.Instance.GetPanels(it.Config).ToArray();
                   // Pairs the stored panel models with the record's channels by channel id.
                   var data = models.UpdateJoin(it.VideoChannels, i => i.CoreChannelId, i => i.Id);
                   // If the join reports models to remove, they are removed from the factory and
                   // the rest of the record is ignored, so VideoPanels, Columns and Rows keep
                   // their previous values.
                   if (data.ToRemove.Count > 0)
                   {
                       LayoutFactory.Instance.RemovePanels(data.ToRemove.ToArray());
                       return Result.SkipReturn();
                   }
                   // Only models inside the grid get a view. With 2 columns and 2 rows, a model at
                   // PositionX 2 or PositionY 2 is left out here, though it stays in models.
                   var filteredModels = models.Where(p => p.PositionX < layout.Columns && p.PositionY < layout.Rows).ToArray();
                   var update = VideoPanels.UpdateJoin(filteredModels, i => i.CoreChannelId, i => i.CoreChannelId);
                   ChangeVideoPanels(update, ownerHandle, items);
                   var capacity = models.Length;
                   var screen = layout;
                   Columns = screen.Columns;
                   Rows = screen.Rows;
                   // This is the number of cells in the grid. With a 3x3 layout predefined is 9,
                   // so 10 stored models skip UpdatePanels, while 9 or fewer are written back.
                   var predefined = screen.Columns * screen.Rows;
                   if (capacity <= predefined)
                        LayoutFactory.Instance.UpdatePanels(layout, models);
                   return Result.SkipReturn();
               }, e => LoggerEx.Log(e));

            // Fullscreen and archive events from child panels become results here, while child
            // remove requests go to the factory with the current layout and models.
            return Result.Merge(
                _obsFullscreen.Select(Result.ReturnWithDoubleClick),
                observeVideoFrameLayoutResult,
                observeAddLayoutPanel,
                observeRemoveLayoutPanel,
                observeDropOnPanel,
                _obsRemove.Select(id => {
                    LayoutFactory.Instance.RemovePanel(id, models, layout);
                    return Result.SkipReturn();
                }),
                _obsShowVideoArchive.Select(Result.ReturnWithShowVideoArchive)
                ).FinallySafe(() => {
                    Console.WriteLine("ChannelsPanelViewModel start finalizer");
                    _channelsDisp.Dispose();
                }, e => LoggerEx.Log(e));
        }

        /// <summary>
        /// Applies the diff between existing panels and the in-grid models in three steps.
        /// </summary>
        private void ChangeVideoPanels(UpdateRecord<VideoPanelViewModel,UiChannelConfigModel> updater, 
            long ownerHandle, MenuItemModel[] items)
        {
            // 1. добавляем
            updater.ToAdd.ForEach(i => {
                // A model whose channel the engine does not return gets no panel on this pass.
                var CamLayers = _engine
                    .GetVideoChannel(i.CoreChannelId);
                if (null != CamLayers)
                {
                    var vmodel = new VideoPanelViewModel(
                        new CreatePanelModel(i.CoreChannelId, i.CreatedTime, (int)i.PositionX, (int)i.PositionY),
                        CamLayers, _observeHighlighted);
                    InsertViewModel(vmodel, ownerHandle, items);
                }
            }, e => LoggerEx.Log(e));
            // 2. удаляем
            updater.ToRemove.ForEach(i => {
                // The channel's subscription is dropped before its view model is detached and
                // removed.
                Console.WriteLine($"Remove video view   {i.CoreChannelId}");
                _channelsDisp.Remove(i.CoreChannelId);
                RemoveVideoViewModel(i.CoreChannelId);
            }, e => LoggerEx.Log(e));
            // 3. обновляем
            updater.Common.ForEach(i => {
                // Existing panels keep their instance and only take the new grid position,
                // converted with an int cast.
                i.Item1.Column = (int)i.Item2.PositionX;
                i.Item1.Row = (int)i.Item2.PositionY;
            }, e => LoggerEx.Log(e));
        }

        /// <summary>
        /// Starts the child panel and routes its four kinds of events. Fullscreen, remove and
        /// archive requests are pushed into the subjects read by Start, and a swap goes straight to
        /// the layout factory.
        /// </summary>
        private void InsertViewModel(VideoPanelViewModel vmodel, long ownerHandle, MenuItemModel[] items)
        {
            var disp = vmodel.Start(ownerHandle, items).Subscribe(it => it.Match(
                _ => {
                    // The panel's own channel id is sent, not the value carried by the event.
                    _obsFullscreen.OnNext(vmodel.CoreChannelId);
                    return Unit.Default;
                }
                , sm => {
                    LayoutFactory.Instance.SwapPanels(sm);
                    return Unit.Default;
                }
                , id => {
                    _obsRemove.OnNext(id);
                    return Unit.Default;
                }
                , id => {
                    _obsShowVideoArchive.OnNext(id);
                    return Unit.Default;
                }));
            VideoPanels.Add(vmodel);
            // The subscription is stored under the channel id so that ChangeVideoPanels can drop
            // it when this channel leaves.
            _channelsDisp.Add(vmodel.CoreChannelId, disp);
        }

        /// <summary>
        /// Does nothing when no panel in VideoPanels has this id.
        /// </summary>
        private void RemoveVideoViewModel(UtilsCommon.Id<Ixnotro.Common.Types.ICoreChannelConfigModel> id)
        {
            var vmodel = VideoPanels.FirstOrDefault(it => it.CoreChannelId == id);
            if (null != vmodel)
            {
                var CamLayers = _engine
                    .GetVideoChannel(vmodel.CoreChannelId);
                LoggerEx.Log("################ SET HWND == 0 TO THE PLAYER");
                // Clears the channel's video pipe context before the panel leaves the collection,
                // which the log line above describes as setting the player's window handle to
                // zero. This step is skipped when the engine returns no channel.
                if (null != CamLayers)
                    CamLayers.SetVideoPipeContext(null);
                VideoPanels.Remove(vmodel);
            }
        }
    }

        #endregion Public Methods
}
