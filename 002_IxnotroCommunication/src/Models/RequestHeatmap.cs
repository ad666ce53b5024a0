/*
 * Heatmap upload shape: flat cell values for a channel, the grid's x and y cell counts, and an
 * origin time.
 */
using System;

namespace Ixnotro.Communication.Models
{
    public class RequestHeatmap
    {
        public string channel_id { get; set; }

        public double[] heatmap_data { get; set; }

        public int x_cells { get; set; }

        public int y_cells { get; set; }

        public DateTime origin_time { get; set; }
    }
}
