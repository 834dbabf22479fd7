// Stand-in for the trading platform: the points a user places for a drawing. Each point keeps its
// data position (time, value) and gives its pixel position through the chart.
using Prilarel.Scripts.Api.Interfaces;

namespace Prilarel.Host;

internal sealed class HostChartPoints(HostChart chart) : List<IChartPoint>, IChartPoints
{
    public void Add(IComparable xDataValue, IComparable yDataValue) => Add(new HostChartPoint(chart, Count, xDataValue, yDataValue));

    private sealed class HostChartPoint(HostChart chart, int index, IComparable time, IComparable value) : IChartPoint
    {
        public int Index { get; } = index;
        public IComparable Time { get; set; } = time;
        public IComparable Value { get; set; } = value;

        public double X
        {
            get => chart.GetXCoordinateByTime(Convert.ToDateTime(Time));
            set => Time = chart.GetTimeByXCoordinate(value);
        }

        public double Y
        {
            get => chart.GetYCoordinateByValue(Convert.ToDouble(Value));
            set => Value = chart.GetValueByYCoordinate(value);
        }
    }
}

/// <summary>
/// Stand-in for the platform's windows: a window is its title, and opening one is printed.
/// </summary>
internal sealed class ConsoleWindowProvider : IWindowProvider
{
    public object CreateWindow(string title)
    {
        Console.WriteLine($"  window: \"{title}\"");
        return title;
    }
}
