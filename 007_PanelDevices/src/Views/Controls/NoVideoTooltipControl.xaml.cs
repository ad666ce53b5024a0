/*
 * Empty user control class, excluded from coverage, with no logic or state.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace PanelDevices.Views.Controls
{
    [ExcludeFromCodeCoverage]
    public class NoVideoTooltipControl : UserControl
    {
        public NoVideoTooltipControl()
        {
        }
    }
}
