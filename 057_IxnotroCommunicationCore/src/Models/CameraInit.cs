using Ixnotro.Common.Models;
using Ixnotro.Communication.Common.Types;
using Loggers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ixnotro.Communication.Core.Models
{
	public static class CameraInitEx
	{
		/// <summary>
		/// Source keys are copied unchanged; every camera source is converted.
		/// </summary>
		public static RequestCameraInit Convert(this CameraInit self)
			=> new RequestCameraInit
			{
				id = self.Id,
				sources = self.CameraSources.ToDictionary(k => k.Key, v => v.Value.Convert()),
			};
		/// <summary>
		/// Speed options are tested before line options, and any other options type falls back to a
		/// zone with only color and coords.
		/// </summary>
		public static RequestCameraInit.AnalyticsSources Convert(this CameraInit.Sources self)
			=> new RequestCameraInit.AnalyticsSources
			{
				name = self.Name,
				type = self.Type,
				options = self.CameraOptions is CameraInit.Sources.SpeedOptions
						? new RequestCameraInit.AnalyticsSources.SpeedOptions
						{
							direction = (self.CameraOptions as CameraInit.Sources.SpeedOptions).Direction,
							color = self.CameraOptions.Color,
							coords = self.CameraOptions.Coords.Select(it => it.ToArray()).ToArray(),
						}
						: self.CameraOptions is CameraInit.Sources.LineOptions
							? (RequestCameraInit.AnalyticsSources.Options)new RequestCameraInit.AnalyticsSources.LineOptions
							{
								direction = (self.CameraOptions as CameraInit.Sources.LineOptions).Direction,
								color = self.CameraOptions.Color,
								coords = self.CameraOptions.Coords.Select(it => it.ToArray()).ToArray()
							}
							: new RequestCameraInit.AnalyticsSources.ZoneOptions
							{
								color = self.CameraOptions.Color,
								coords = self.CameraOptions.Coords.Select(it => it.ToArray()).ToArray()
							},
			};
	}

	public class RequestCameraInit
	{
		public string id { get; set; }
		public Dictionary<string, AnalyticsSources> sources { get; set; } = new Dictionary<string, AnalyticsSources>();
		public class AnalyticsSources
		{
			public string type { get; set; }
			public string name { get; set; }
			public Options options { get; set; }
			public abstract class Options
			{
				public int color { get; set; }
				/// <summary>
				/// Starts as an empty array so a zone without points serializes as [] and not null.
				/// </summary>
				public double[][] coords { get; set; } = new double[0][];
			}
			public class ZoneOptions : Options { }
			public class LineOptions : Options
			{
				public int direction { get; set; }
			}
			public class SpeedOptions : Options
			{
				/// <summary>
				/// Unlike line options, speed direction is an array.
				/// </summary>
				public int[] direction { get; set; }
			}
		}
	}
}
