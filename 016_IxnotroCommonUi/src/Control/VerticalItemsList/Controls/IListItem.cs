namespace Ixnotro.Common.Ui.Control.VerticalItemsList.Controls
{
    /// <summary>
    /// Marks a view model that VerticalItemsListControl lays out as one row; rows are matched to
    /// items by reference.
    /// </summary>
    public interface IListItem
    {
    }
}
