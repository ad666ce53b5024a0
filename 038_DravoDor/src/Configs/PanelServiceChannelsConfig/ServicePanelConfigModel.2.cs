namespace DravoDor.Configs.PanelServiceChannelsConfig;

using DravoDor.Results;

using Ixnotro.Common.Configs;
using Core.Interfaces.Records;

/// <summary>
/// Модель конфигурации панели сервисного канала.
/// </summary>
internal class ServicePanelConfigModel
{
    /// <summary>
    /// An immutable snapshot; a change is made by building a new model with all three values.
    /// </summary>
    public ServicePanelConfigModel(double size, double eventsSize, bool collapsed)
    {
        Size = size;
        EventsSize = eventsSize;
        Collapsed = collapsed;
    }

    /// <summary>
    /// Высота панели.
    /// </summary>
    public double Size { get; }
    /// <summary>
    /// Ширина таблицы событий.
    /// </summary>
    public double EventsSize { get; }
    /// <summary>
    /// Индикатор свёрнутого состояния панели.
    /// </summary>
    public bool Collapsed { get; }
}
