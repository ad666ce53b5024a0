/*
 * Two layout kinds; Default is 0, so an unset value reads as Default.
 */
namespace Ixnotro.Common.Types
{
	public enum VideoLayoutsTypes
	{
		Default = 0,
		Custom = 1
	}
}
