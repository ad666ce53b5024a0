/*
 * Immutable input for a histogram export, assigned once in the constructor in the order channel
 * name, histograms, from and to.
 */
using System;
using Ixnotro.Common.Types;
using Ixnotro.Communication.Common.Types;

namespace Ixnotro.Storage.Ui.Statistics.ViewModels.Models
{
    public class ExportHistogramsModel
    {
        public string ChannelName { get; }

        public ZoneHistogram[] Histograms { get; }

        public DateTime From { get; }

        public DateTime To { get; }

        public ExportHistogramsModel(string channelName, ZoneHistogram[] histograms,
            DateTime from, DateTime to)
        {
            From = from;
            To = to;
            ChannelName = channelName;
            Histograms = histograms;
        }
    }
}
