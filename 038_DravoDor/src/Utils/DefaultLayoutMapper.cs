/*
 * Places video channel panels on one of six fixed grids, from 2-by-1 up to 4-by-4, and saves them
 * through IVideoPanelConfigManager under the matching VideoLayouts value. Adding, removing and
 * updating panels all go through OrderPanel. OrderPanel sorts the panels by creation time, fills
 * cells row by row, and steps up to the next grid when the panels no longer fit. GetLayout maps a
 * grid back to its enum key for saving. FindNext walks LayoutMap in enumeration order to pick the
 * next size.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;

using Ixnotro.Common.Types;
using DravoDor.Configs;
using DravoDor.Configs.PanelVideoChannelsConfig;
using DravoDor.PanelVideoChannels.Models;
using UtilsCommon;
using UtilsDisposables;

using Loggers;

namespace DravoDor.Utils
{
    public class DefaultLayoutMapper : ILayoutMapper
    {
        private readonly IVideoPanelConfigManager _configManager;

        /// <summary>
        /// Grid size for each VideoLayouts value. FindNext, GetDefaultLayoutInfo and the Max
        /// properties depend on the order in which this map enumerates.
        /// </summary>
        private IDictionary<VideoLayouts, LayoutInf> LayoutMap { get; }

        /// <summary>
        /// Rows, columns and their product all come from the last entry the map enumerates.
        /// </summary>
        public int MaxAvailable => LayoutMap.Last().Value.Rows * LayoutMap.Last().Value.Columns;

        public int MaxRows => LayoutMap.Last().Value.Rows;

        public int MaxColumns => LayoutMap.Last().Value.Columns;

        public DefaultLayoutMapper(IVideoPanelConfigManager configManager)
        {
            _configManager = configManager;
            LayoutMap = new Dictionary<VideoLayouts, LayoutInf>()
            {
                [VideoLayouts.l2_1] = new LayoutInf() { Columns = 2, Rows = 1},
                [VideoLayouts.l2_2] = new LayoutInf() { Columns = 2, Rows = 2},
                [VideoLayouts.l3_2] = new LayoutInf() { Columns = 3, Rows = 2},
                [VideoLayouts.l3_3] = new LayoutInf() { Columns = 3, Rows = 3},
                [VideoLayouts.l4_3] = new LayoutInf() { Columns = 4, Rows = 3},
                [VideoLayouts.l4_4] = new LayoutInf() { Columns = 4, Rows = 4},            
            };
        }
        public void AddPanel(DropOnGridData data, UiChannelConfigModel[] models, LayoutInf layoutInf)
        {
            var chanId = data.ChannelId;
            // A channel that is already present is saved again unchanged under the current grid;
            // no positions are recomputed.
            if (models.Any(i => i.CoreChannelId == chanId))
            {
                var layout = this.GetLayout(layoutInf);
                _configManager.SetDefaultSettings(layout, models);
            }
            else
            {
                // The new panel gets a placeholder cell of 0,0 and the current time, so after
                // sorting it normally comes last. OrderPanel then assigns its real cell.
                models = models
                                .StartWith(new UiChannelConfigModel(chanId, DateTime.UtcNow, 0, 0))
                                .OrderBy(i => i.CreatedTime)
                                .ToArray();

                var newLayout = OrderPanel(models, layoutInf);                 

                _configManager.SetDefaultSettings(GetLayout(newLayout.LayoutInf), newLayout.Ordered);
            }
        }

        public void RemovePanel(Id<ICoreChannelConfigModel> id, UiChannelConfigModel[] models, LayoutInf layoutInf)
        {
            // The remaining panels are repacked, so later panels slide forward into the freed
            // cell.
            var newModes = models.Where(i => i.CoreChannelId != id).OrderBy(i => i.CreatedTime).ToArray();
            var newLayout = OrderPanel(newModes, layoutInf);
            _configManager.SetDefaultSettings(GetLayout(newLayout.LayoutInf), newLayout.Ordered);
        }

        public void RemovePanels(UiChannelConfigModel[] models)
        {
            _configManager.RemoveChannels(models.Select(i => i.CoreChannelId).ToArray());
        }

        public void UpdatePanels(LayoutInf layoutInf, UiChannelConfigModel[] models)
        {
            var ordered = OrderPanel(models, layoutInf);
            _configManager.SetDefaultSettings(GetLayout(ordered.LayoutInf), ordered.Ordered);
        }


        /// <summary>
        /// Pairs the grid that OrderPanel settled on with the repositioned panels.
        /// </summary>
        public class OrederResult
        {
            public UiChannelConfigModel[] Ordered { get; }
            public LayoutInf LayoutInf { get; }

            public OrederResult(LayoutInf layoutInf, UiChannelConfigModel[] ordered)
            {
                this.LayoutInf = layoutInf;
                this.Ordered = ordered;
            }
        }

        public OrederResult OrderPanel(UiChannelConfigModel[] models, LayoutInf layoutInf)
        {                
            // Steps up only one size. Starting from 2-by-1 with five panels, the next grid is
            // 2-by-2, so four panels get cells and the fifth is dropped. If FindNext yields
            // nothing, the grid stays as it is.
            if (models.Length > layoutInf.Columns * layoutInf.Rows)
                layoutInf = FindNext(layoutInf)?.Value ?? layoutInf;
            // Lists the cells row by row; for 3-by-2 the order is
            // (0,0),(1,0),(2,0),(0,1),(1,1),(2,1).
            var places = Enumerable.Range(0, layoutInf.Rows).Select(i => Enumerable.Range(0, layoutInf.Columns).Select(r => new {x = r, y = i})).SelectMany(i => i).ToArray();
            models = models
                        .OrderBy(i => i.CreatedTime)
                        .Select((i, c) =>
                        {
                            // Panels past the last cell become null and are filtered out below, so
                            // they are not saved.
                            if (places.Length <= c)
                                return null;
                            return new UiChannelConfigModel(i.CoreChannelId, i.CreatedTime, places[c].x, places[c].y);
                        }, e => e.Log())
                        .Where(i => i != null)
                        .ToArray();

            return new OrederResult(layoutInf, models);
        }

        public void SwapPanels(SwapModel sm)
        {
            _configManager.SwapDefaultChannels(sm.Chan1, sm.Chan2);     
        }

        public UiChannelConfigModel[] GetPanels(VideoPanelConfigModel config)
        {
            return config.DefaultPanels;
        }

        public Ixnotro.Common.Types.Nullable<LayoutInf> FindNext(LayoutInf inf)
        {
            // Returns the entry after the one matching inf. When inf is the last entry or matches
            // none, FirstOrDefault yields the default value.
            return LayoutMap.Values.SkipWhile(i => !i.TheSame(inf)).Skip(1).FirstOrDefault();
        }

        public LayoutInf GetLayoutInfo(VideoPanelConfigModel config)
        {
            // The dictionary indexer throws KeyNotFoundException when config.Layout has no entry.
            return LayoutMap[config.Layout];
        }

        public LayoutInf GetDefaultLayoutInfo()
        {
            return LayoutMap.FirstOrDefault().Value;
        }

        public LayoutInf GetForLayout(VideoLayouts layout)
        {
            return LayoutMap[layout];
        }

        private VideoLayouts GetLayout(LayoutInf switchTo)
        {
            // Looks the grid up by value. When no grid matches, FirstOrDefault gives a default
            // pair, and its Key is default(VideoLayouts).
            return LayoutMap.FirstOrDefault(i => i.Value.TheSame(switchTo)).Key;
        }

        public void UpdateLayout(VideoPanelConfigModel config)
        {
            // Places the saved default panels again into the grid that the config names.
            UpdatePanels(GetLayoutInfo(config), config.DefaultPanels);
        }

        public bool GetCurrentOnLive(VideoPanelConfigModel conf, Id<ICoreChannelConfigModel> id)
        {
            return GetPanels(conf).Any(i => i.CoreChannelId == id);
        }
    }
}
