/*
 * Drawing annotation that exposes the chart points defining it.
 */
namespace Prilarel.Scripts.Api.Interfaces;

public interface IDrawingAnnotation
{
    IChartPoints Points { get; }
}
