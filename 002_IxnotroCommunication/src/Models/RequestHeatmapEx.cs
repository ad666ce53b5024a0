/*
 * Extension that maps a heatmap pack to RequestHeatmap, copying the cells into a new array and
 * taking the grid size from the heatmap's Width and Height.
 */
using System.Linq;
using Ixnotro.Communication.Common.Types;

namespace Ixnotro.Communication.Models
{
    public static class RequestHeatmapEx
    {
        public static RequestHeatmap Convert(this HeatmapModelPack model)
        {
            return new RequestHeatmap
            {
                channel_id = model.ChannelId.ToString(),
                heatmap_data = model.HeatMap.Cells.ToArray(),
                origin_time = model.Time,
                x_cells = model.HeatMap.Width,
                y_cells = model.HeatMap.Height
            };
        }
    }
}
