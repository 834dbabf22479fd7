// Stand-in for the trading platform: the chart a script is applied to. A fixed pixel layout over
// the CSV's bars, one slot of BarWidth pixels per bar, prices spread over the chart's height.
using Prilarel.Scripts.Api.Interfaces;
using Prilarel.Scripts.Api.Models;

namespace Prilarel.Host;

internal sealed class HostChart(IReadOnlyList<CsvBar> bars, ISymbol symbol) : IChart, IChartScale
{
    public double BarWidth { get; set; } = 10;
    public double DatapointWidth => BarWidth * 0.8;
    public double Width => bars.Count * BarWidth;
    public double Height { get; } = 400;
    public Color BackgroundColor => Color.White;
    public Color TextColor => Color.Black;
    public int FirstVisibleBarIndex => 0;
    public int LastVisibleBarIndex => bars.Count - 1;

    public string FormatTime(DateTime time) => time.ToString("yyyy-MM-dd HH:mm");

    public double GetXCoordinateByBarIndex(int barIndex) => (barIndex - FirstVisibleBarIndex + 0.5) * BarWidth;

    public double GetXCoordinateByTime(DateTime time) => GetXCoordinateByBarIndex(GetBarIndexByTime(time));

    public DateTime GetTimeByXCoordinate(double x) => bars[Math.Clamp(GetBarIndexByXCoordinate(x), 0, bars.Count - 1)].Time;

    public int GetBarIndexByXCoordinate(double x) => (int)Math.Floor(x / BarWidth) + FirstVisibleBarIndex;

    /// <summary>
    /// The bar at or before the time; times before the first bar give the first.
    /// </summary>
    public int GetBarIndexByTime(DateTime time)
    {
        var index = bars.Count - 1;
        while (index > 0 && bars[index].Time > time)
            index--;
        return index;
    }

    public double MaxPrice { get; } = bars.Max(b => b.High);
    public double MinPrice { get; } = bars.Min(b => b.Low);

    public string FormatPrice(double value) => symbol.FormatPrice(value);

    public double GetYCoordinateByValue(double value) => (MaxPrice - value) / PriceRange * Height;

    public double GetValueByYCoordinate(double y) => MaxPrice - y / Height * PriceRange;

    private double PriceRange => MaxPrice > MinPrice ? MaxPrice - MinPrice : 1;
}
