using System;
using System.Linq;
using Newtonsoft.Json;
using Ixnotro.Communication.Common.Types;
using Ixnotro.Common.Models;
using Ixnotro.Communication.Common;

namespace Ixnotro.Communication.Core.Models
{
	public static class RequestHistogramsEx
	{
		/// <summary>
		/// The first histogram's timestamp becomes origin_time; an empty pack falls back to the
		/// current UTC time.
		/// </summary>
		public static RequestHistograms Convert(this HistogramModelPack source)
			=> new RequestHistograms
			{
				channel_id = source.ChannelId.ToString(),
				origin_time = source.Histograms.FirstOrDefault()?.Timestamp ?? DateTime.UtcNow,
				sources = source.Histograms.Select(it => new HistogramSource
				{
					source_id = it.RuleId.ToString(),
					lifetime_data = it.LifetimeHist.ToArray(),
					counting_data = it.CounterHist.ToArray()
				}).ToArray()
			};
	}
	/// <summary>
	/// Property names are lower-case with underscores because they are serialized as-is into the
	/// request body.
	/// </summary>
	public class RequestHistograms
	{
		public string channel_id { get; set; }
		public DateTime origin_time { get; set; }
		public HistogramSource[] sources { get; set; }
	}
	public class TypedHistogramSource
	{
		public string type { get; set; }
		public int[] lifetime_data { get; set; }
		public double[] counting_data { get; set; }
	}
	public class HistogramSource
	{
		public string source_id { get; set; }
		public int[] lifetime_data { get; set; }
		public double[] counting_data { get; set; }
		public TypedHistogramSource[] typed_histograms { get; set; }
	}
}
