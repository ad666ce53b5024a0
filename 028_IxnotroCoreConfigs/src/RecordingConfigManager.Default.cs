using System;
using System.Linq;
using Ixnotro.Common.Models;
using Ixnotro.Common.Types;

namespace Ixnotro.Core.Configs
{
	public partial class RecordingConfigManager
	{
		/// <summary>
		/// First-start values: recording disabled, mp4 at 1000 kbit/s and 15 fps (the settings
		/// dialog's defaults), chunk size 54, and every week day present with no hours selected.
		/// </summary>
		private CoreRecordingConfig DefaultConfig()
		{
			var days = Enum.GetValues(typeof(WeekDays)).Cast<WeekDays>()
			               .Select(d => new WeekDayInterval {Day = d, Interval = new int[0]}).ToArray();
			return CoreRecordingConfig.Create(1000, ERecFileFormats.mp4, 15, ERecStatuses.Disabled, new LongEventPair[0],
			                                  new EventTypeModels[0], days, new OriginsModels[0], false, false, 54);
		}
	}
}
