/*
 * Six named time ranges, from now through all time, used as quick filter choices.
 */
namespace Ixnotro.Storage.Ui.Statistics.ViewModels.Models {
    public enum EQuickFilters {
        Now,
        Today,
        Yesterday,
        Week,
        Month,
        AllTime,
    }
}
