/*
 * Drives the script base classes the way the platform does: a BarType is fed data points through
 * OnDataPointSafe, SymbolScript delayed actions are queued by reflection, and a Drawing renders
 * into a Recorder proxy that logs each interface call. The Safe entry points are expected to store
 * exceptions in Exception instead of throwing. Recorder and ScriptExtensions are helpers shared
 * with other tests.
 */
using System.Collections;
using System.Reflection;
using Prilarel.Scripts.Api;
using Prilarel.Scripts.Api.Attributes;
using Prilarel.Scripts.Api.Bases;
using Prilarel.Scripts.Api.Interfaces;
using Prilarel.Scripts.Api.Models;

namespace Prilarel.Tests.ScriptsApi;

public class ScriptTests
{
    [Fact]
    public void A_bar_type_builds_its_bars_from_data_points()
    {
        var barType = new TwoMinuteBars();
        var symbol = ModelTests.NewSymbol(1);
        var updates = 0;
        // Three points produce three updates, so both adding and updating a bar must raise
        // BarUpdated.
        barType.Bars.BarUpdated += _ => updates++;
        barType.Symbol = symbol;

        // Minutes 0 and 2 divide by 2 and add bars; minute 1 merges into the minute-0 bar: high
        // max(1,3)=3, low min(1,1)=1, close 3, volume 100+100=200.
        foreach (var (minute, close) in new[] { (0, 1.0), (1, 3.0), (2, 2.0) })
        {
            barType.OnDataPointSafe(TestBars.Bar(minute, close));
        }

        Assert.Null(barType.Exception);
        Assert.Same(symbol, barType.Bars.Symbol);
        Assert.Equal(3, updates);
        Assert.Equal([TestBars.Bar(0, 1).With(1, 3, 1, 3, 200), TestBars.Bar(2, 2)], barType.Bars);
        // The expected text is the Minutes value and the Label value joined by a slash.
        Assert.Equal("2/x", barType.SafeInputParameterDisplayString);
    }

    [Fact]
    public void Updating_a_bar_before_any_was_added_lands_in_Exception()
    {
        var barType = new TwoMinuteBars();

        // Minute 1 is odd, so OnDataPoint reads Bars[Count - 1] = Bars[-1] on an empty series and
        // throws.
        barType.OnDataPointSafe(TestBars.Bar(1, 1));

        Assert.IsType<ArgumentOutOfRangeException>(barType.Exception);
        Assert.Empty(barType.Bars);
    }

    [Fact]
    public void Delayed_actions_run_when_due_and_wait_while_in_the_future()
    {
        var script = new Sma();
        var ran = new List<string>();
        // Over past bars, due is measured by portfolio time, not the clock.
        script.PortfolioTimeUtc = TestBars.Start;
        var future = TestBars.Start.AddHours(1);

        // The first action is due at the current portfolio time and runs at once; the second stays
        // queued.
        script.Queue(TestBars.Start, () => ran.Add("past"));
        script.Queue(future, () => ran.Add("future"));
        Assert.Equal(["past"], ran);

        // One minute early nothing runs; setting the time to exactly the due time runs the action,
        // so the setter itself fires due actions.
        script.PortfolioTimeUtc = future.AddMinutes(-1);
        Assert.Equal(["past"], ran);
        script.PortfolioTimeUtc = future;
        Assert.Equal(["past", "future"], ran);

        // In realtime, due is measured against the UTC clock: an overdue action runs at once, and
        // one 300 ms ahead fires later on its own, with Wait capped at 10 seconds.
        script.IsRealtime = true;
        script.Queue(DateTime.UtcNow.AddMinutes(-1), () => ran.Add("overdue"));
        Assert.Equal(["past", "future", "overdue"], ran);
        using var done = new ManualResetEventSlim();
        script.Queue(DateTime.UtcNow.AddMilliseconds(300), done.Set);
        Assert.False(done.IsSet);
        Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
    }

    [Theory]
    [InlineData(false, "OnRender")]
    [InlineData(true, "DrawPolygon,MeasureText,DrawRectangle,DrawText")]
    public void A_drawing_with_data_pending_shows_a_notice_instead_of_itself(bool pending, string calls)
    {
        // The recorded ChartScale answers every value-type query with zero.
        var drawing = new Marker { PendingAdditionalDataDownload = pending, ChartScale = Recorder.Create<IChartScale>() };
        drawing.Points = new ChartPoints { new ChartPoint { X = 10, Y = 20, Value = 5.0 } };
        var context = Recorder.Create<IDrawingContext>();

        drawing.OnRenderWithDownloadWarningSafe(context);

        Assert.Null(drawing.Exception);
        var recorded = ((Recorder)(object)context).Calls;
        Assert.Equal(calls, string.Join(",", recorded.Select(c => c.Name)));
        if (pending)
        {
            // DrawPolygon's second and third arguments are null and gold; the third recorded call,
            // DrawRectangle, gets black and gold as its fourth and fifth.
            Assert.Equal([null, Color.FromDrawingColor(System.Drawing.Color.Gold)], recorded[0].Args[1..3]);
            Assert.Equal([Color.FromDrawingColor(System.Drawing.Color.Black), Color.FromDrawingColor(System.Drawing.Color.Gold)], recorded[2].Args[3..5]);
        }
    }

    private class TwoMinuteBars : BarType
    {
        [Parameter("Minutes")]
        public int Minutes { get; set; } = 2;

        [Parameter("Label")]
        public string Label { get; set; } = "x";

        // Odd minutes update the bar begun on the even minute before.
        protected internal override void OnDataPoint(Bar bar)
        {
            // A bar ending on a multiple of Minutes starts a new bar; any other merges into the
            // last one.
            if (bar.EndTime.Minute % Minutes == 0)
            {
                AddBar(bar);
                return;
            }
            // With no bars, Count - 1 is -1; the second test relies on this throwing.
            var last = Bars[Bars.Count - 1];
            UpdateBar(last.With(last.Open, Math.Max(last.High, bar.High), Math.Min(last.Low, bar.Low), bar.Close, last.Volume + bar.Volume));
        }
    }

    private class Marker : Drawing
    {
        public override int PointsCount => 1;

        /// <summary>
        /// Logs OnRender with no arguments, so the test can tell whether the drawing drew itself.
        /// </summary>
        public override void OnRender(IDrawingContext context) => ((Recorder)(object)context).Calls.Add((nameof(OnRender), []));
    }

    private class ChartPoint : Point, IChartPoint
    {
        public int Index { get; init; }
        public IComparable Time { get; set; }
        public IComparable Value { get; set; }
    }

    private class ChartPoints : List<IChartPoint>, IChartPoints
    {
        /// <summary>
        /// Wraps the x and y values into a ChartPoint as Time and Value.
        /// </summary>
        public void Add(IComparable xDataValue, IComparable yDataValue) => Add(new ChartPoint { Time = xDataValue, Value = yDataValue });
    }
}

/// <summary>
/// Records the calls made through an interface; sizes and numbers come back as zero.
/// </summary>
public class Recorder : DispatchProxy
{
    public List<(string Name, object[] Args)> Calls { get; } = [];

    /// <summary>
    /// DispatchProxy builds a type implementing T that derives from Recorder, so the proxy can be
    /// cast back to read Calls.
    /// </summary>
    public static T Create<T>() => Create<T, Recorder>();

    protected override object Invoke(MethodInfo method, object[] args)
    {
        Calls.Add((method.Name, args));
        // ISize returns get a Size; other value types get their zero default; void and reference
        // returns get null.
        return method.ReturnType == typeof(ISize) ? new Size()
            : method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
    }
}

internal static class ScriptExtensions
{
    // QueueDelayedAction is protected; the tests reach it as a derived script would.
    internal static void Queue(this SymbolScript script, DateTime executionTimeUtc, Action action)
        => typeof(SymbolScript).GetMethod("QueueDelayedAction", BindingFlags.Instance | BindingFlags.NonPublic)!
            .Invoke(script, [executionTimeUtc, action]);
}
