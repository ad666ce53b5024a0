/*
 * Plain WPF control used as the settings view; it defines no members.
 */
using System.Windows.Controls;

namespace Player.Settings.Common.Ui.Views
{
    public class PlayerSettingsControl : Control
    {
        public PlayerSettingsControl()
        {
        }
    }
}
