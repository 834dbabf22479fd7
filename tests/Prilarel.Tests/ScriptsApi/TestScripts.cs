using Prilarel.Core.Data;
using Prilarel.Scripts.Api;
using Prilarel.Scripts.Api.Attributes;
using Prilarel.Scripts.Api.Bases;
using Prilarel.Scripts.Api.Interfaces;
using Prilarel.Scripts.Api.Models;

namespace Prilarel.Tests.ScriptsApi;

/// <summary>
/// Bars and scripts the tests drive the way the platform does.
/// </summary>
internal static class TestBars
{
    internal static readonly DateTime Start = new(2024, 1, 2, 9, 30, 0, DateTimeKind.Utc);

    internal static Bar Bar(int index, double close)
        => new(new BarId(Start.AddMinutes(index)), close, close, close, close, 100);

    internal static BarSeries Series(params double[] closes)
    {
        var bars = new BarSeries(null, null);
        foreach (var close in closes)
        {
            bars[bars.Count] = Bar(bars.Count, close);
        }
        return bars;
    }
}

/// <summary>
/// Moving average of Input over Period bars; fewer at the start.
/// </summary>
public class Sma : Indicator
{
    [Parameter("Input")]
    public ISeries<double> Input { get; set; }

    [Parameter("Period")]
    public int Period { get; set; } = 2;

    [Plot("Average")]
    public PlotSeries Value { get; set; }

    public List<int> Calculated { get; } = [];

    protected internal override void Calculate(int index)
    {
        Calculated.Add(index);
        var count = Math.Min(Period, index + 1);
        var sum = 0.0;
        for (var i = index - count + 1; i <= index; i++)
        {
            sum += Input[i];
        }
        Value[index] = sum / count;
    }
}

/// <summary>
/// Creates its Sma child in Initialize and reads it while calculating.
/// </summary>
public class TwiceSma : Indicator
{
    public Sma Child { get; private set; }

    public PlotSeries Result { get; set; }

    protected internal override void Initialize() => Child = new Sma();

    protected internal override void Calculate(int index) => Result[index] = 2 * Child.Value[index];
}
