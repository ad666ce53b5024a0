/*
 * Converts a histogram pack into its upload shape. Each histogram becomes one source keyed by its
 * rule id, with its lifetime and counting data copied into arrays.
 */
using System;
using System.Linq;
using Ixnotro.Common.Models;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Storage.Interfaces.Types;
using UtilsCommon;

namespace Ixnotro.Communication.Models
{
    public static class RequestHistogramsEx
    {
        public static RequestHistograms Convert(this HistogramModelPack source)
        {
            // The first histogram's timestamp stands for the whole pack. An empty pack falls back
            // to the current UTC time and yields an empty sources array.
            var time = source.Histograms.FirstOrDefault()?.Timestamp ?? DateTime.UtcNow;

            return new RequestHistograms
            {
                channel_id = source.ChannelId.ToString(),
                origin_time = time,
                sources = source.Histograms
                    .Select(it => new HistogramSource
                    {
                        source_id = it.RuleId.ToString(),
                        lifetime_data = it.LifetimeHist.ToArray(),
                        counting_data = it.CounterHist.ToArray()
                    })
                    .ToArray()
            };
        }
    }

    public class RequestHistograms
    {
        public string channel_id { get; set; }

        public DateTime origin_time { get; set; }

        public HistogramSource[] sources { get; set; }
    }

    /// <summary>
    /// lifetime_data is integer and counting_data is double, matching what LifetimeHist.ToArray and
    /// CounterHist.ToArray are assigned into above.
    /// </summary>
    public class HistogramSource
    {
        public string source_id { get; set; }

        public int[] lifetime_data { get; set; }

        public double[] counting_data { get; set; }
    }
}
