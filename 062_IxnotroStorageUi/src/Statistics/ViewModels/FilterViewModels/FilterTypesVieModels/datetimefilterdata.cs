/*
 * Carries a From and To date-time pair, set once in the constructor; no ordering between the two
 * is enforced here.
 */
namespace Ixnotro.Storage.Ui.Statistics.ViewModels.FilterViewModels.FilterTypesVieModels
{
    internal class DateTimeFilterData
    {
        public System.DateTime From { get; }

        public System.DateTime To { get; }

        public DateTimeFilterData(System.DateTime from, System.DateTime to)
        {
            From = from;
            To = to;
        }
    }
}
