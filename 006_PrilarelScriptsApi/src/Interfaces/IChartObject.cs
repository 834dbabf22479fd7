/*
 * Object drawn against a chart and its price scale, rendered through OnRender with a drawing
 * context.
 */
using Prilarel.Scripts.Api.Enums;

namespace Prilarel.Scripts.Api.Interfaces;

public interface IChartObject
{
    IChart Chart { get; }
    IChartScale ChartScale { get; }
    bool ShowOnChart { get; }
    ZType ZType { get; set; }

    void OnRender(IDrawingContext context);
}
