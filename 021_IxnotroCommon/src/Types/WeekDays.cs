/*
 * Day numbers 0 to 6 starting at Sunday, in the same order as System.DayOfWeek.
 */
namespace Ixnotro.Common.Types
{
	public enum WeekDays
	{
		Sunday = 0,
		Monday = 1,
		Tuesday = 2,
		Wednesday = 3,
		Thursday = 4,
		Friday = 5,
		Saturday = 6
	}
}
