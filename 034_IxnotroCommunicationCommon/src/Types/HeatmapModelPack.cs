/*
 * Pairs a heatmap with its channel ID and timestamp, in read-only properties set once by the
 * constructor.
 */
using System;
using Ixnotro.Common.Models;
namespace Ixnotro.Communication.Common.Types
{
    public class HeatmapModelPack
    {
       
        public HeatMapModel HeatMap { get; }
        public Guid ChannelId { get; }
        public DateTime Time { get; }


        /// <summary>
        /// The heatmap is stored without a null check.
        /// </summary>
        public HeatmapModelPack(Guid channelId, HeatMapModel heatMap,  DateTime time)
        {
            ChannelId = channelId;
            HeatMap = heatMap;
            Time = time;
        }
    }
}
