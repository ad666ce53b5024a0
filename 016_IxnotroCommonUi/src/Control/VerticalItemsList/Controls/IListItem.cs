using System.Windows;

namespace Ixnotro.Common.Ui.Control.VerticalItemsList.Controls
{
    /// <summary>
    /// Marks a view model that VerticalItemsListControl lays out as one row; rows are matched to
    /// items by reference.
    /// </summary>
    public interface IListItem
    {
        /// <summary>
        /// The event's box in fractions (0..1) of the snapshot; an empty size means no box.
        /// </summary>
        Rect Frame { get; }
    }
}
