/*
 * An empty WPF control that shows the storage settings page.
 */
using System.Windows.Controls;

namespace Ixnotro.Storage.Ui.Settings.Views
{
    internal class StorageSettingsControl : Control
    {
    }
}
