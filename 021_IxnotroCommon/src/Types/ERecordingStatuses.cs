using System;

namespace Ixnotro.Common.Types
{
	/// <summary>
	/// possible camera states for recording
	/// як схоже нема дієслів в назвах - так і має бути
	/// </summary>
	[Serializable]
	public enum ERecordingStatuses
	{
		/// <summary> stopped </summary>
		Disabled = 0,

		/// <summary> permanent all the time </summary>
		Permanent = 1,

		/// <summary> on schedule </summary>
		OnSchedule = 2,

		/// <summary> on short-term event </summary>
		OnEventsSingle = 3,

		/// <summary> on long term event </summary>
		OnEventsLong = 4
	}
}
