/*
 * Maps a rule kind from the common models to the event kinds that charts collect for it, and holds
 * a chart color palette in two forms. GetEventTypesForSource does two lookups: the public rule
 * model first becomes a private ERuleType, and that value then selects a fixed array of
 * EventTypeModels.
 */
using System.Collections.Generic;
using Ixnotro.Common.Models;

namespace Ixnotro.Storage.Ui.Statistics.ViewModels.SourceUtils;

/// <summary>
/// Фнутренние перечисления и словари, используемые при обработке объектов для построения графиков.
/// </summary>
internal static class StorageMaps
{
    /// <summary>
    /// This private grouping lets Tripwire rules use the Line entry. Scene covers every event kind
    /// that Zone and Line cover together.
    /// </summary>
    enum ERuleType
    {
        Scene,
        Zone,
        Line
    }

    /// <summary>
    /// The field is declared nullable, but the initializer always fills it, and nothing in the
    /// class reassigns it.
    /// </summary>
    private static readonly Dictionary<ERuleType, EventTypeModels[]>? _eventTypesMap = new()
    {
        {
            ERuleType.Scene,
            new []
            {
                EventTypeModels.Line1,
                EventTypeModels.Line2,
                EventTypeModels.Face1,
                EventTypeModels.Face2
            }
        },
        {
            ERuleType.Zone,
            new []
            {
                EventTypeModels.Face1,
                EventTypeModels.Face2
            }
        },
        {
            ERuleType.Line,
            new []
            {
                EventTypeModels.Line1,
                EventTypeModels.Line2,
            }
        }
    };

    /// <summary>
    /// Only Scene, Zone and Tripwire are keys here, so these three are the only rule kinds the
    /// lookup below accepts.
    /// </summary>
    private static readonly Dictionary<RuleTypesModels, ERuleType>? _eventTypesConverterMap = new()
    {
        {
            RuleTypesModels.Scene, ERuleType.Scene
        },
        {
            RuleTypesModels.Zone, ERuleType.Zone
        },
        {
            RuleTypesModels.Tripwire, ERuleType.Line
        },
    };

    /// <summary>
    /// For example, Tripwire maps to Line and yields Line1 and Line2, while Scene yields Line1,
    /// Line2, Face1 and Face2. Any other RuleTypesModels value has no key, so the indexer throws
    /// KeyNotFoundException. Each call returns the same array instance that the map holds, so a
    /// caller that writes into the result changes what later calls return.
    /// </summary>
    public static EventTypeModels[] GetEventTypesForSource(RuleTypesModels model)
    {
        return _eventTypesMap[_eventTypesConverterMap[model]];
    }


    /// <summary>
    /// Packed color values are written as hexadecimal literals and stored as double.
    /// </summary>
    public static readonly double[] Colors =
    {
        0xFFf33232,
        0xFFe75b37,
        0xFFdd7f3b,
        0xFFD3A23F,
        0xFFCDC443,
        0xFFb9fb49,
        0xFFabd94b,
        0xFF9DB34E,
        0xFF8A9055,
        0xFF797557,
        0xFF6A595A,
        0xFF5C3C5C,
        0xFF512C5C,
        0xFF4A235C,
        0xFF3E195C,
        0xFF270A5C,
        0xFF230f5c,
        0xFF1c115c,
        0xFF1A16b0,
        0xFF181cc2,
        0xFF181cc2,
        0xFf028ae7,
        0xFF037fd8,
        0xFF05a0b0,
        0xFF099b80,
        0xFF269550,
        0xFF49ae1c,
        0xFF4F9014,
        0xFF5e8006,
        0xFF777000,
        0xFF916000,
        0xFFb64800,
        0xFFca3900,
        0xFFd52700
    };

    /// <summary>
    /// The palette is also given as "#rrggbb" strings, which carry no alpha part.
    /// </summary>
    public static readonly string[] ColorStrings =
    {
        "#f33232",
        "#e75b37",
        "#dd7f3b",
        "#D3A23F",
        "#CDC443",
        "#b9fb49",
        "#abd94b",
        "#9DB34E",
        "#8A9055",
        "#797557",
        "#6A595A",
        "#5C3C5C",
        "#512C5C",
        "#4A235C",
        "#3E195C",
        "#270A5C",
        "#230f5c",
        "#1c115c",
        "#1A16b0",
        "#181cc2",
        "#028ae7",
        "#037fd8",
        "#05a0b0",
        "#099b80",
        "#269550",
        "#49ae1c",
        "#4F9014",
        "#5e8006",
        "#777000",
        "#916000",
        "#b64800",
        "#ca3900",
        "#d52700"
    };
}
