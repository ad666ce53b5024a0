/*
 * Request shape for one channel's heatmap: cell values, cell counts along x and y, and an origin
 * time.
 */
using System;

namespace Ixnotro.Communication.Core.Models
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
