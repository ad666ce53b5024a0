/*
 * Groups an array of histogram models under one channel Guid; the array is stored by reference, so
 * later changes to it stay visible here.
 */
using System;
using Ixnotro.Common.Models;

namespace Ixnotro.Communication.Common.Types
{
    public class HistogramModelPack
    {
        public HistogramModel[] Histograms { get; }
        public Guid ChannelId { get; }

        public HistogramModelPack(Guid channelId,HistogramModel[] histograms)
        {
            ChannelId = channelId;
            Histograms = histograms;
        }
    }
}
