using System;
using Ixnotro.Common.Ui.Control.VideoFilesList.Models;
using Ixnotro.Storage.Interfaces.Types;

namespace VideoArchive.ViewModels
{
	internal partial class VideoArchiveViewModel
	{
		/// <summary>
		/// Events are stored in UTC, so the local range of the date filter is converted; an open
		/// end reaches to now.
		/// </summary>
		private static StatisticsFiltersModel GetEventsFilter(DateFilterModel model)
		{
			return new StatisticsFiltersModel
			{
				From = (model.From ?? DateTime.MinValue).ToUniversalTime(),
				To = (model.To ?? DateTime.Now).ToUniversalTime()
			};
		}
	}
}
