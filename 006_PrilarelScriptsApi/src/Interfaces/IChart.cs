/*
 * Chart geometry for rendering, with size taken from ISize: bar widths, colors, the visible bar
 * range, time formatting, and conversions among bar indexes, times and X coordinates.
 */
using Prilarel.Scripts.Api.Models;

namespace Prilarel.Scripts.Api.Interfaces;

public interface IChart : ISize
{
    double BarWidth { get; set; }
    double DatapointWidth { get; }
    Color BackgroundColor { get; }
    Color TextColor { get; }
    int FirstVisibleBarIndex { get; }
    int LastVisibleBarIndex { get; }
    string FormatTime(DateTime time);
    double GetXCoordinateByBarIndex(int barIndex);
    double GetXCoordinateByTime(DateTime time);
    DateTime GetTimeByXCoordinate(double x);
    int GetBarIndexByXCoordinate(double x);
    int GetBarIndexByTime(DateTime time);
}
