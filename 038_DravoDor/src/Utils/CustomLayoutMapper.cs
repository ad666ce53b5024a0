/*
 * Places video channel panels on a user-sized grid and saves each change through
 * IVideoPanelConfigManager. GetLayoutInfo or UpdateLayout must run first, because they store the
 * grid size that the Max properties, AddPanel and FindFirstEmpty read. AddPanel moves a channel
 * that is already placed, or puts a new one on the dropped cell or the first free cell.
 * UpdatePanels keeps one panel per cell inside the grid. GetForLayout, GetDefaultLayoutInfo and
 * FindNext all return the stored grid, so this mapper never changes size by itself.
 */
using System;
using System.Linq;

using Ixnotro.Common.Types;
using DravoDor.Configs;
using DravoDor.Configs.PanelVideoChannelsConfig;
using DravoDor.PanelVideoChannels.Models;

using Loggers;

using UtilsCommon;

namespace DravoDor.Utils
{
    public class CustomLayoutMapper : ILayoutMapper
    {
        /// <summary>
        /// Grid size from the last GetLayoutInfo or UpdateLayout call; no other member assigns it.
        /// </summary>
        private LayoutInf _selectedLayout;
        
        private readonly IVideoPanelConfigManager _configManager;

        public CustomLayoutMapper(IVideoPanelConfigManager configManager)
        {            
            _configManager = configManager;
        }

        public int MaxAvailable => _selectedLayout.Columns * _selectedLayout.Rows;

        public int MaxRows => _selectedLayout.Rows;

        public int MaxColumns => _selectedLayout.Columns;

        public void AddPanel(DropOnGridData data, UiChannelConfigModel[] models, LayoutInf layoutInf)
        {
            var chanId = data.ChannelId;
            var col = _selectedLayout.Columns;
            var row = _selectedLayout.Rows;
            // SingleOrDefault throws if two models carry this channel id, so the array must hold
            // each channel at most once.
            var exists = models.SingleOrDefault(i => i.CoreChannelId == chanId);                    

            if (exists != null)
            {
                // A placed channel is saved again only when the drop moved it; dropping it on its
                // own cell saves nothing.
                if (exists.PositionX != data.Column || exists.PositionY != data.Row)
                {
                    // Keeps the original CreatedTime so the panel's age survives the move.
                    var newit = new UiChannelConfigModel(chanId, exists.CreatedTime, data.Column, data.Row);
                    models = Enumerable.Where(models, i => i.CoreChannelId != chanId).StartWith(newit).ToArray();
                    _configManager.SetCustomSettings(col, row, models);
                }
                return;
            }

            // This check runs before the drop position is read, so when every cell is taken a new
            // channel is not added, even if the drop named a cell.
            var emptyPlace = FindFirstEmpty(models);
            if (emptyPlace == null)
                return;
            UiChannelConfigModel model = null;

            // A drop that carries a position is placed there as given, without checking that the
            // cell is free.
            if (data.HasPosition)
                model = new UiChannelConfigModel(chanId, DateTime.UtcNow, data.Column, data.Row);
            else
                model = new UiChannelConfigModel(chanId, DateTime.UtcNow, emptyPlace.Column, emptyPlace.Row);

            models = models.StartWith(model).ToArray();
            _configManager.SetCustomSettings(col, row, models);
        }

        /// <summary>
        /// Walks the cells in row-major order and returns the first one that no model occupies, or
        /// null when all are taken.
        /// </summary>
        private Position FindFirstEmpty(UiChannelConfigModel[] models)
        {
            var col = _selectedLayout.Columns;
            var emptyPlace = Enumerable.Range(0, _selectedLayout.Columns * _selectedLayout.Rows).Select(i =>
            {
                // DivRem splits the flat index into row and column: with 3 columns, index 4 gives
                // row 1, column 1.
                var r = Math.DivRem(i, col, out var c);
                return new Position(Enumerable.FirstOrDefault(models, mod => mod.PositionX == c && mod.PositionY == r), c, r);
            }).Where(p => p.Model == null).FirstOrDefault();
            return emptyPlace;
        }

        public void SwapPanels(SwapModel sm)
        {                                    
            _configManager.SwapCustomChannels(sm.Chan1, sm.Chan2);
        }

        public UiChannelConfigModel[] GetPanels(VideoPanelConfigModel config)
        {
            return config.CustomPanels;
        }

        /// <summary>
        /// A custom grid has no larger size to step to, so the stored grid is returned as its own
        /// next one.
        /// </summary>
        public Ixnotro.Common.Types.Nullable<LayoutInf> FindNext(LayoutInf inf)
        {
            return _selectedLayout;
        }

        public LayoutInf GetDefaultLayoutInfo()
        {
            return _selectedLayout;
        }

        public LayoutInf GetForLayout(VideoLayouts layout) { return _selectedLayout; }

        /// <summary>
        /// Also stores the grid, which the Max properties and AddPanel depend on.
        /// </summary>
        public LayoutInf GetLayoutInfo(VideoPanelConfigModel config)
        {
            var col = config.CustomColumns;
            var row = config.CustomRows;
            _selectedLayout = new LayoutInf()
            {
                Rows = row,
                Columns = col
            };
            return _selectedLayout;
        }

        public void RemovePanel(Id<ICoreChannelConfigModel> id, UiChannelConfigModel[] models, LayoutInf layoutInf)
        {
            var newMode = models.Where(i => i.CoreChannelId != id).ToArray();
            _configManager.SetCustomSettings(layoutInf.Columns, layoutInf.Rows, newMode);
        }

        public void RemovePanels(UiChannelConfigModel[] models)
        {   
            _configManager.RemoveChannels(models.Select(i => i.CoreChannelId).ToArray());
        }

        public void UpdatePanels(LayoutInf layoutInf, UiChannelConfigModel[] models)
        {
            // Deduplicates by a cell key so one model remains per cell, then drops any outside the
            // grid: in a 3-by-2 grid, a model at PositionX 3 or PositionY 2 is removed.
            var uiChannelConfigModels = models.Distinct(i => $"{i.PositionX}_{i.PositionY}", e =>
            {
                e.Log();
            }).Where(i => i.PositionX < layoutInf.Columns && i.PositionY < layoutInf.Rows).ToArray();
            _configManager.SetCustomSettings(layoutInf.Columns, layoutInf.Rows, uiChannelConfigModels);
        }

        /// <summary>
        /// Replaces the stored grid first, so UpdatePanels filters the saved panels against the new
        /// size.
        /// </summary>
        public void UpdateLayout(VideoPanelConfigModel config)
        {
            var col = config.CustomColumns;
            var row = config.CustomRows;
            _selectedLayout = new LayoutInf()
            {
                Rows = row,
                Columns = col
            };

            UpdatePanels(_selectedLayout, config.CustomPanels);
        }

        public bool GetCurrentOnLive(VideoPanelConfigModel conf, Id<ICoreChannelConfigModel> id)
        {
            return GetPanels(conf).Any(i => i.CoreChannelId == id);
        }

        /// <summary>
        /// A grid cell and the model sitting in it, which is null when the cell is empty.
        /// </summary>
        class Position
        {
            public Position(UiChannelConfigModel model, int column, int row)
            {
                Column = column;
                Row = row;
                Model = model;
            }

            public UiChannelConfigModel Model { get; }
            public int Column { get; }
            public int Row { get; }
        }
    }
}
