/*
 * Immutable result of the heatmap dialog: a reset interval plus X and Y cell counts.
 */
namespace Player.Pipe.Dialogs.HeatmapSettings.Models;

internal class HeatmapResultSettingsModel(int interval, int xCell, int yCell)
{
    public int XCell { get; } = xCell;
    public int YCell { get; } = yCell;
    public int Interval { get; } = interval;
}
