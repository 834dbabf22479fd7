/*
 * Toolbar commands covering the trade pad, data series, crosshair, chart type, time frame,
 * drawings, indicators, panels, axes and templates.
 */
namespace Prilarel.Model.Shared
{
    public enum ToolbarCommandType
    {
        TradePad,
        DataSeries,
        Crosshair,
        ChartType,
        TimeFrame,
        Drawings,
        Indicators,
        ChartPanels,
        DataBox,
        XAxis,
        YAxis,
        LoadTemplate,
        SaveTemplate,
        Striker
    }
}
