using System;

namespace Ixnotro.Common.Models
{
	/// <summary>
	/// Numeric values may be persisted; keep them stable.
	/// </summary>
	[Serializable]
	public enum MarkerTypes
	{
		Top = 0,
		Tiled = 1,

		// The top camera marker measures the average object size.
		Avg = Top
	}
}
