using System;

namespace Ixnotro.Resources.Defines
{
	/// <summary>
	/// UI colour themes.
	/// </summary>
	[Serializable]
	public enum Themes
	{
		Black = 0
	}
}
