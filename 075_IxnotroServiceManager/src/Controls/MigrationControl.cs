/*
 * Declares a WPF control with no members beyond the base Control.
 */
using System.Windows.Controls;

namespace Ixnotro.Service.Manager.Controls
{
    internal class MigrationControl : Control
    {
    }
}
