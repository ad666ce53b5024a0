/*
 * Keeps video panel channels arranged on a grid of rows and columns. Adding, removing or filtering
 * channels always ends in OrderPanel, which sorts channels by creation time, places them on the
 * grid row by row, and moves to the next larger layout when they don't fit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixnotro.Common;
using Ixnotro.Common.Types;
using DravoDor.Configs;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using DravoDor.Configs.PanelVideoChannelsConfig;

namespace DravoDor.Utils
{
	public static class VideoLayoutMapper
	{
		#region Data

		/// <summary>
		/// Entries are listed from smallest to largest capacity, and FindNext and the Max values
		/// depend on that order.
		/// </summary>
		public static IDictionary<VideoLayouts, LayoutInf> LayoutMap { get; } = new Dictionary<VideoLayouts, LayoutInf>()
		{
			[VideoLayouts.l2_1] = new LayoutInf() { Columns = 2, Rows = 1 },
			[VideoLayouts.l2_2] = new LayoutInf() { Columns = 2, Rows = 2 },
			[VideoLayouts.l3_2] = new LayoutInf() { Columns = 3, Rows = 2 },
			[VideoLayouts.l3_3] = new LayoutInf() { Columns = 3, Rows = 3 },
		    [VideoLayouts.l4_3] = new LayoutInf() { Columns = 4, Rows = 3 },
			[VideoLayouts.l4_4] = new LayoutInf() { Columns = 4, Rows = 4 },
		};

		/// <summary>
		/// Takes the largest layout's size from the last entry, which is 4 by 4, so MaxAvailable is
		/// 16.
		/// </summary>
		public static int MaxAvailable => LayoutMap.Last().Value.Rows * LayoutMap.Last().Value.Columns;
		public static int MaxRows => LayoutMap.Last().Value.Rows;
		public static int MaxColumns => LayoutMap.Last().Value.Columns;

		#endregion Data

		#region API

		/// <summary>
		/// Returns the first layout large enough to hold the zero-based cell (posX, posY). For
		/// example, posX 2 and posY 1 gives the 3 by 2 layout.
		/// </summary>
		public static LayoutInf? FindNearest(int posX, int posY) =>
			LayoutMap.Values.FirstOrDefault(i => i.Rows > posY && i.Columns > posX);

		/// <summary>
		/// Skips entries up to the one matching inf, then returns the entry after it.
		/// </summary>
		public static LayoutInf? FindNext(LayoutInf inf) =>
			LayoutMap.Values.SkipWhile(i => !i.TheSame(inf)).Skip(1).FirstOrDefault();

		public static VideoLayouts GetLayout(LayoutInf switchTo) =>
			LayoutMap.FirstOrDefault(i => i.Value.TheSame(switchTo)).Key;

		public static VideoPanelConfigModel AddPanel(Id<ICoreChannelConfigModel> id, UiChannelConfigModel[] models, LayoutInf layoutInf)
		{
			// already exist
			if (models.Any(i => i.CoreChannelId == id))
				return new VideoPanelConfigModel(GetLayout(layoutInf), models); //nothingToDo

			// The new channel gets the current UTC time and a placeholder cell at 0,0. Sorting by
			// CreatedTime puts it after the older channels, and OrderPanel then assigns its real
			// cell.
			models = models.StartWith(new UiChannelConfigModel(id, DateTime.UtcNow, 0, 0)).OrderBy(i => i.CreatedTime).ToArray();
			return OrderPanel(models, layoutInf);
		}


		public static VideoPanelConfigModel RemovePanel(Id<ICoreChannelConfigModel> id, UiChannelConfigModel[] models, LayoutInf layoutInf)
		{
			models = models.Where(i => i.CoreChannelId != id).OrderBy(i => i.CreatedTime).ToArray();
			return OrderPanel(models, layoutInf);
		}

		public static VideoPanelConfigModel SetPanels(Id<ICoreChannelConfigModel>[] ids, UiChannelConfigModel[] models, LayoutInf layoutInf)
		{
			//remove unknown
			models = models.Join(ids, i => i.CoreChannelId, i => i, (m, _) => m).ToArray();
			return OrderPanel(models, layoutInf);
		}

		public static VideoPanelConfigModel OrderPanel(UiChannelConfigModel[] models, LayoutInf layoutInf)
		{
			//correct layout if it is to small 
			if (models.Length > layoutInf.Columns * layoutInf.Rows)
			{
				// Grows the layout by one step only, for example from 3 by 3 to 4 by 3.
				layoutInf = FindNext(layoutInf)?.Value ?? layoutInf;
			}


			// Lists the cells row by row. In a 3 by 2 layout, index 3 is x 0, y 1.
			var places = Enumerable.Range(0, layoutInf.Rows)
							.Select(i => Enumerable.Range(0, layoutInf.Columns)
								.Select(r => new { x = r, y = i }))
							.SelectMany(i => i).ToArray();

			// The c-th oldest channel gets the c-th cell.
			models = models.OrderBy(i => i.CreatedTime)
							.Select((i, c) => new UiChannelConfigModel(i.CoreChannelId, i.CreatedTime, places[c].x, places[c].y), e => e.Log())
							.ToArray();

			return new VideoPanelConfigModel(GetLayout(layoutInf), models);
		}

		#endregion API
	}
}
