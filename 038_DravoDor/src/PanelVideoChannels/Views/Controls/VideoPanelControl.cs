/*
 * Empty control class that SetGridPositionBehavior attaches to.
 */
using System.Windows.Controls;

namespace DravoDor.PanelVideoChannels.Views.Controls;

internal class VideoPanelControl : Control
{
}
