/*
 * Empty WPF control that serves as the heatmap settings dialog content.
 */
using System.Windows.Controls;

namespace Player.Pipe.Dialogs.HeatmapSettings.Controls;

internal class HeatmapSettingsControl : Control
{
}
