/*
 * Serializable theme enum whose only member, LightBlue, is 0.
 */
using System;
namespace Ixnotro.Common.Types
{
	[Serializable]
	public enum ThemesIpc
	{
		LightBlue = 0
	}
}
