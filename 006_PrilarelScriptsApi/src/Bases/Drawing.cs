/*
 * Base for chart drawings anchored to a set of points on a chart and its scale. The host sets the
 * state flags, chart, points and scale, since their setters are internal. Subclasses render
 * through OnRender. OnRenderWithDownloadWarning either renders the drawing normally or, while
 * extra data is pending, draws a gold outline and a centred warning label in its place.
 */
using Prilarel.Core;
using Prilarel.Scripts.Api.Enums;
using Prilarel.Scripts.Api.Interfaces;
using Prilarel.Scripts.Api.Models;
using Color = System.Drawing.Color;

namespace Prilarel.Scripts.Api.Bases;

public abstract class Drawing : SymbolScript, IChartObject
{
    public abstract int PointsCount { get; }
    /// <summary>
    /// These flags are set only by the hosting code, and scripts can only read them.
    /// </summary>
    public bool IsCreated { get; internal set; }
    public bool IsSelected { get; internal set; }
    public bool IsUpdating { get; internal set; }
    public IChart? Chart { get; internal set; }
    public IChartPoints Points { get; internal set; }
    public IChartScale ChartScale { get; internal set; }
    public bool ShowOnChart { get; set; } = true;
    public ZType ZType { get; set; } = ZType.AboveChart;
    public bool SnapToBar { get; set; } = true;
    public ISymbol? Symbol { get; internal set; }
    public bool PendingAdditionalDataDownload { get; internal set; }

    [DoNotWrap]
    public virtual void SetPoint(IComparable xDataValue, IComparable yDataValue, int index) { }

    [DoNotWrap]
    public virtual void OnCreated() { }

    [DoNotWrap]
    public abstract void OnRender(IDrawingContext context);

    /// <summary>
    /// Renders the drawing through OnRenderSafe unless more data is still downloading. In that case
    /// it draws the warning in place of the drawing's own rendering.
    /// </summary>
    internal void OnRenderWithDownloadWarning(IDrawingContext context)
    {
        if (PendingAdditionalDataDownload == false)
        {
            this.OnRenderSafe(context);
            return;
        }

        // Outlines the drawing's points so the user can see which drawing is waiting.
        context.DrawPolygon(this.Points.Select(p => new Point(p.X, p.Y)), fillColor: null, lineColor: Color.Gold);

        var text = "Downloading Additional Data";
        var font = new Font("Segoe UI", 13, FontStyle.Normal, FontWeight.Bold);

        var measured = context.MeasureText(text, font);
        var padding = new Point(6, 3);
        // X is averaged directly from the points, while Y is converted from the points' average
        // value through the chart scale.
        var averagePosition = new Point(Points.Average(p => p.X), ChartScale.GetYCoordinateByValue(Points.Average(p => (double)p.Value)));
        // With a 200 by 20 measured text and padding (6, 3), the label moves 103 left and 11.5 up
        // from the average point. The 212 by 26 box then starts a further 6 left and 3 up.
        averagePosition.X -= (measured.Width + padding.X) / 2;
        averagePosition.Y -= (measured.Height + padding.Y) / 2;

        context.DrawRectangle(averagePosition - padding, measured.Width + padding.X * 2, measured.Height + padding.Y * 2, fillColor: Color.Black, lineColor: Color.Gold);
        context.DrawText(averagePosition, text, Color.White, font);
    }
}
