/*
 * Chart kinds for optimization results: bar, point, surface and heat map.
 */
namespace Prilarel.Model.Shared
{
    public enum OptimizationChartType
    {
        BarChart,
        PointChart,
        SurfaceChart,
        HeatMap
    }
}
