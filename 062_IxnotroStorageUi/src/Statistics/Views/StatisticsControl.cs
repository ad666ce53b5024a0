/*
 * Bare Control subclass that the presenter wraps in its header and binds to the statistics view
 * model.
 */
using System.Windows.Controls;

namespace Ixnotro.Storage.Ui.Statistics.Views;

internal class StatisticsControl : Control
{
    public StatisticsControl()
    {

    }
}
