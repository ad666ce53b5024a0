/*
 * Maps heatmap settings between the mutable HeatmapConfig and the HeatmapConfigModel by copying
 * the same six fields in each direction. StatisticsConfigEx calls both methods to convert the
 * heatmap part of a statistics configuration.
 */
using System;
using UtilsCommon;

namespace Ixnotro.Storage.Configs
{
	public partial class HeatmapConfig
	{
	}

	public static class HeatmapEx
	{
		/// <summary>
		/// A null dev throws NullReferenceException on the first property read.
		/// </summary>
		internal static HeatmapConfigModel Convert(this HeatmapConfig dev)
		{
			return 
				new HeatmapConfigModel(resetInterval: dev.ResetInterval,
					xCells: dev.XCells, yCells: dev.YCells, saveHeatmap: dev.SaveHeatmap,
						saveHeatmapFileIntervalHours: dev.SaveHeatmapFileIntervalHours, transparentHeatmapImage: dev.TransparentHeatmapImage);
		}

		internal static HeatmapConfig Convert(this HeatmapConfigModel dev)
		{
			return new HeatmapConfig
			{
				ResetInterval = dev.ResetInterval,
				XCells = dev.XCells,
				YCells = dev.YCells,
				SaveHeatmap = dev.SaveHeatmap,
				TransparentHeatmapImage = dev.TransparentHeatmapImage,
				SaveHeatmapFileIntervalHours = dev.SaveHeatmapFileIntervalHours
			};
		}
	}
}
