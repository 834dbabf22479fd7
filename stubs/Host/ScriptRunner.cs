// Stand-in for the trading platform: creates each script and drives it through the calls the
// platform makes (adapters, Initialize(chart, bars), the Safe* extensions, the order manager),
// printing what comes back. Errors a script raises are reported, never thrown.
#pragma warning disable CS0618 // the platform still runs position sizers and calls OnBarUpdate
using System.Globalization;
using System.Reflection;
using Prilarel.Scripts.Api;
using Prilarel.Scripts.Api.Bases;
using Prilarel.Scripts.Api.Enums;
using Prilarel.Scripts.Api.Models;

namespace Prilarel.Host;

internal sealed class ScriptRunner(HostMarket market, Type? strategyType)
{
    /// <summary>
    /// Optimization grids are cut off past these sizes.
    /// </summary>
    private const int MaxValuesPerParameter = 100;
    private const int MaxVectors = 10_000;

    private readonly HashSet<Exception> _reported = new(ReferenceEqualityComparer.Instance);

    public void Run(Type type)
    {
        var kind = KindOf(type);
        Console.WriteLine();
        Console.WriteLine($"== {kind ?? "script"} {type.FullName}");

        if (kind == null)
        {
            Console.WriteLine("  skipped: not a kind of script the platform runs");
            return;
        }

        if (Create(type) is not { } script)
            return;

        // Read now: a Python script's wrapper takes its defaults after the base constructor.
        var parameters = script.GetOriginalParameters();
        if (parameters.Count > 0)
            Console.WriteLine($"  parameters: {string.Join(", ", parameters.Values.Select(p => $"{p.Property.Name}={Text(p.Value)}"))}");

        switch (script)
        {
            case Indicator indicator: RunIndicator(indicator); break;
            case Strategy strategy: RunStrategy(strategy); break;
            case TradeManagementStrategy tms: RunTradeManagement(tms); break;
            case Drawing drawing: RunDrawing(drawing); break;
            case BarType barType: RunBarType(barType); break;
            case CommissionSimulator simulator: RunCommissionSimulator(simulator); break;
            case PositionSizer sizer: RunPositionSizer(sizer); break;
            case OptimizationAlgorithm algorithm: RunOptimization(algorithm); break;
            case AddOn addOn: RunAddOn(addOn); break;
        }

        script.Dispose();
        Report(script, "OnDestroy");
    }

    private static readonly (Type Base, string Name)[] Kinds =
    [
        (typeof(Indicator), "indicator"),
        (typeof(Strategy), "strategy"),
        (typeof(TradeManagementStrategy), "trade-management strategy"),
        (typeof(Drawing), "drawing"),
        (typeof(BarType), "bar type"),
        (typeof(CommissionSimulator), "commission simulator"),
        (typeof(PositionSizer), "position sizer"),
        (typeof(OptimizationAlgorithm), "optimization algorithm"),
        (typeof(AddOn), "add-on"),
    ];

    /// <summary>
    /// Script types in the order of their kinds; ones of no kind the platform runs come last.
    /// </summary>
    public static IEnumerable<Type> InKindOrder(IEnumerable<Type> types)
        => types.OrderBy(type => Array.FindIndex(Kinds, kind => type.IsSubclassOf(kind.Base)) is var rank and >= 0 ? rank : Kinds.Length);

    private static string? KindOf(Type type) => Kinds.FirstOrDefault(kind => type.IsSubclassOf(kind.Base)).Name;

    private Script? Create(Type type)
    {
        try
        {
            return (Script)Activator.CreateInstance(type)!;
        }
        catch (TargetInvocationException ex) when (ex.InnerException != null)
        {
            Console.WriteLine($"  error (constructor): {ex.InnerException.GetType().Name}: {ex.InnerException.Message}");
            return null;
        }
    }

    #region Kinds

    private void RunIndicator(Indicator indicator)
    {
        var bars = market.FullSeries();
        indicator.ScriptBase = new HostAdapter(indicator, market);
        indicator.ChartScale = market.Chart;
        indicator.Initialize(market.Chart, bars);
        Report(indicator, "Initialize");

        indicator.CalculateSafe();
        Report(indicator, "Calculate");

        foreach (var level in indicator.Levels)
            Console.WriteLine($"  level {level.Name}={Num(level.Value)}");

        for (int i = 0; i < bars.Count; i++)
        {
            var values = indicator.Plots.Select(plot => $"{plot.Name}={Num(plot[i])}");
            Console.WriteLine($"  {Time(bars[i].EndTime)}  {string.Join("  ", values)}");
        }
        Report(indicator, "Calculate");
    }

    private void RunStrategy(Strategy strategy) => Backtest(strategy, RunType.Backtest, quiet: false);

    /// <summary>
    /// Feeds the bars one by one: pending orders are filled against each new bar, then portfolio
    /// time moves to its end and the strategy's OnBar runs.
    /// </summary>
    private PaperTrading Backtest(Strategy strategy, RunType runType, bool quiet)
    {
        var bars = market.NewSeries();
        var trading = new PaperTrading(strategy, market, runType, quiet: quiet);
        strategy.ScriptBase = trading;
        strategy.OrderManager = trading;
        strategy.Chart = market.Chart;
        strategy.ChartScale = market.Chart;
        strategy.Initialize(market.Chart, bars);
        Report(strategy, "Initialize");

        for (int i = 0; i < market.Rows.Count; i++)
            FeedBar(strategy, trading, bars, i, quiet);

        strategy.OnShutdownSafe();
        Report(strategy, "OnShutdown");
        if (!quiet)
            Console.WriteLine($"  {trading.Summary()}");
        return trading;
    }

    private void FeedBar(TradingScript script, PaperTrading trading, BarSeries bars, int index, bool quiet)
    {
        var row = market.Rows[index];
        bars[bars.Count] = HostMarket.ToBar(row);
        script.PortfolioTimeUtc = bars[index].EndTime;
        if (!quiet)
            Console.WriteLine($"  bar {index}: time {Time(script.PortfolioTimeUtc)} O={Num(row.Open)} H={Num(row.High)} L={Num(row.Low)} C={Num(row.Close)}");

        trading.OnNewBar(index, row);
        if (!quiet)
            Console.WriteLine($"  OnBar({index})");
        Guard(script, () => script.OnBar(index));
        Guard(script, script.OnBarUpdate);
        Report(script, $"OnBar({index})");
    }

    /// <summary>
    /// The host places an entry order after the first bar, as a user would, and hands it to the
    /// trade-management strategy; the exits it places are then filled against the later bars.
    /// </summary>
    private void RunTradeManagement(TradeManagementStrategy tms)
    {
        var bars = market.NewSeries();
        var trading = new PaperTrading(tms, market, RunType.Backtest);
        tms.ScriptBase = trading;
        tms.OrderManager = trading;
        tms.Initialize(market.Chart, bars);
        Report(tms, "Initialize");

        for (int i = 0; i < market.Rows.Count; i++)
        {
            FeedBar(tms, trading, bars, i, quiet: false);
            if (i == 0)
            {
                Console.WriteLine("  host places the entry order");
                var entry = trading.ExecuteMarketOrder(OrderAction.Buy, 1, TimeInForce.Day, "entry");
                if (trading.IsActive)
                {
                    tms.OnEntryOrderSafe(entry);
                    Report(tms, "OnEntryOrder");
                }
            }
        }

        tms.OnShutdownSafe();
        Report(tms, "OnShutdown");
        Console.WriteLine($"  {trading.Summary()}");
    }

    /// <summary>
    /// Places the drawing's points on bars spread over the chart, at their close, then renders it.
    /// </summary>
    private void RunDrawing(Drawing drawing)
    {
        var bars = market.FullSeries();
        var points = new HostChartPoints(market.Chart);
        drawing.ScriptBase = new HostAdapter(drawing, market);
        drawing.Chart = market.Chart;
        drawing.ChartScale = market.Chart;
        drawing.Symbol = market.Symbol;
        drawing.Points = points;
        drawing.Initialize(market.Chart, bars);
        Report(drawing, "Initialize");

        var count = drawing.SafePointsCount;
        for (int k = 0; k < count; k++)
        {
            var index = count == 1 ? bars.Count - 1 : (int)Math.Round(k * (bars.Count - 1) / (double)(count - 1));
            var bar = bars[index];
            points.Add(bar.EndTime, bar.Close);
            drawing.SetPointSafe(bar.EndTime, bar.Close, k);
            Console.WriteLine($"  point {k}: bar {index} {Time(bar.EndTime)} {Num(bar.Close)} at ({Num(points[k].X)},{Num(points[k].Y)})");
            Report(drawing, $"SetPoint({k})");
        }

        drawing.IsCreated = true;
        drawing.OnCreatedSafe();
        Report(drawing, "OnCreated");

        Console.WriteLine("  OnRender:");
        drawing.OnRenderSafe(new ConsoleDrawingContext(market.Chart));
        Report(drawing, "OnRender");
    }

    private void RunBarType(BarType barType)
    {
        barType.ScriptBase = new HostAdapter(barType, market);
        barType.Symbol = market.Symbol;
        barType.Initialize(market.Chart, market.FullSeries());
        Report(barType, "Initialize");

        foreach (var row in market.Rows)
        {
            barType.OnDataPointSafe(HostMarket.ToBar(row));
            Report(barType, $"OnDataPoint({Time(row.Time)})");
        }

        Console.WriteLine($"  fed {market.Rows.Count} source points, built {barType.Bars.Count} bars:");
        for (int i = 0; i < barType.Bars.Count; i++)
        {
            var bar = barType.Bars[i];
            Console.WriteLine($"  {i}: {Time(bar.EndTime)} O={Num(bar.Open)} H={Num(bar.High)} L={Num(bar.Low)} C={Num(bar.Close)} V={Num(bar.Volume)}");
        }
    }

    /// <summary>
    /// A paper round trip, bought at the first bar's close and sold at the last's, with the
    /// simulator pricing each fill.
    /// </summary>
    private void RunCommissionSimulator(CommissionSimulator simulator)
    {
        var trading = new PaperTrading(simulator, market, RunType.Backtest, simulator);
        simulator.ScriptBase = trading;
        Initialize(simulator);

        trading.OnNewBar(0, market.Rows[0]);
        trading.ExecuteMarketOrder(OrderAction.Buy, 1);
        Report(simulator, "Calculate");
        for (int i = 1; i < market.Rows.Count; i++)
            trading.OnNewBar(i, market.Rows[i]);
        trading.ExecuteMarketOrder(OrderAction.Sell, 1);
        Report(simulator, "Calculate");
        Console.WriteLine($"  {trading.Summary()}");
    }

    private void RunPositionSizer(PositionSizer sizer)
    {
        var trading = new PaperTrading(sizer, market, RunType.Backtest);
        sizer.ScriptBase = trading;
        sizer.OrderAccessor = trading;
        sizer.Initialize(market.Chart, market.FullSeries());
        Report(sizer, "Initialize");

        for (int i = 0; i < market.Rows.Count; i++)
            trading.OnNewBar(i, market.Rows[i]);

        var order = trading.Draft(OrderAction.Buy, OrderType.Market, 1);
        var size = Guard(sizer, () => sizer.GetPositionSize(order), double.NaN);
        Console.WriteLine($"  size for {order}: {Num(size)}");
        Report(sizer, "GetPositionSize");
    }

    /// <summary>
    /// Lays out the grid of the strategy's parameter values, lets the algorithm pick the vectors
    /// to run, scores each by the net profit of a backtest with those values, and names the best.
    /// </summary>
    private void RunOptimization(OptimizationAlgorithm algorithm)
    {
        if (strategyType == null || Create(strategyType) is not Strategy probe)
        {
            Console.WriteLine("  skipped: no strategy to optimize");
            return;
        }

        var parameters = OptimizationParametersOf(probe);
        probe.Dispose();
        var vectors = Grid(parameters);
        Console.WriteLine($"  strategy {strategyType.FullName}, {vectors.Count} vectors over {(parameters.Count == 0 ? "no parameters" : string.Join(", ", parameters.Select(p => p.PropertyName)))}");

        algorithm.ScriptBase = new HostAdapter(algorithm, market);
        algorithm.OptimizationParameters = parameters;
        algorithm.Vectors = vectors;
        Initialize(algorithm);

        var max = algorithm.SafeMaxOptimizations;
        var processed = 0;
        while (processed < max)
        {
            List<OptimizationVector> batch;
            try
            {
                batch = algorithm.GetNextVectorsToRunSafe(max - processed).Where(v => v is { IsProcessed: false }).ToList();
            }
            catch (Exception ex)
            {
                algorithm.Exception = ex;
                batch = [];
            }
            Report(algorithm, "GetNextVectorsToRun");
            if (batch.Count == 0)
                break;

            foreach (var vector in batch.Take(max - processed))
            {
                vector.Score = Score(strategyType, parameters, vector);
                vector.IsProcessed = true;
                Console.WriteLine($"  vector {vector.Index} [{string.Join(", ", vector.Values.Select(Text))}] score {Num(vector.Score)}");
                algorithm.OnVectorProcessedSafe(vector);
                Report(algorithm, "OnVectorProcessed");
                processed++;
            }
        }

        var best = vectors.Where(v => v.IsProcessed).MaxBy(v => v.Score);
        Console.WriteLine(best == null
            ? "  best: none run"
            : $"  best: vector {best.Index} [{string.Join(", ", best.Values.Select(Text))}] score {Num(best.Score)}");
    }

    private double Score(Type strategyType, IReadOnlyList<OptimizationParameter> parameters, OptimizationVector vector)
    {
        if (Create(strategyType) is not Strategy strategy)
            return double.NaN;

        foreach (var parameter in parameters)
            strategyType.GetProperty(parameter.PropertyName)!.SetValue(strategy, vector.Values[parameter.Index]);

        var trading = Backtest(strategy, RunType.Optimization, quiet: true);
        strategy.Dispose();
        Report(strategy, $"vector {vector.Index}");
        return trading.NetProfit;
    }

    /// <summary>
    /// Numeric parameters with a range step through it; booleans and enums take each value; the
    /// others keep their current value. Parameters marked not optimizable are left out.
    /// </summary>
    private static List<OptimizationParameter> OptimizationParametersOf(Strategy strategy)
    {
        var result = new List<OptimizationParameter>();
        foreach (var parameter in strategy.GetOptimizationParameters(new OptimizationParameters()).Values)
        {
            var property = parameter.Property;
            var type = property.PropertyType;
            if (property.IsDefined(typeof(NotOptimizableAttribute)) || property.SetMethod is not { IsPublic: true })
                continue;

            var range = property.GetCustomAttribute<Prilarel.Scripts.Api.Attributes.NumericRangeAttribute>();
            if (range != null && IsNumeric(type))
            {
                result.Add(new OptimizationParameter(result.Count, property.Name, type, new OptimizationRange(
                    (IComparable)Convert.ChangeType(range.Step, type, CultureInfo.InvariantCulture),
                    (IComparable)Convert.ChangeType(range.MinValue, type, CultureInfo.InvariantCulture),
                    (IComparable)Convert.ChangeType(range.MaxValue, type, CultureInfo.InvariantCulture))));
            }
            else
            {
                object?[] allowed = type == typeof(bool) ? [false, true]
                    : type.IsEnum ? Enum.GetValues(type).Cast<object>().ToArray()
                    : [parameter.Value];
                result.Add(new OptimizationParameter(result.Count, property.Name, type, AllowedValues: allowed!));
            }
        }
        return result;
    }

    private static List<OptimizationVector> Grid(IReadOnlyList<OptimizationParameter> parameters)
    {
        var combinations = new List<object?[]> { Array.Empty<object?>() };
        foreach (var parameter in parameters)
        {
            var values = ValuesOf(parameter);
            combinations = combinations.SelectMany(c => values.Select(v => (object?[])[.. c, v])).Take(MaxVectors).ToList();
        }

        if (combinations.Count == MaxVectors)
            Console.WriteLine($"  note: the grid is cut off at {MaxVectors} vectors");

        return combinations.Select((values, index) => new OptimizationVector { Index = index, Values = values }).ToList();
    }

    private static List<object?> ValuesOf(OptimizationParameter parameter)
    {
        if (parameter.Range is not { } range)
            return [.. parameter.AllowedValues!];

        var low = Convert.ToDouble(range.ValueLow);
        var high = Convert.ToDouble(range.ValueHigh);
        var step = Convert.ToDouble(range.ValueStep);
        var values = new List<object?>();
        for (int i = 0; i < MaxValuesPerParameter && low + i * step <= high + step * 1e-9; i++)
        {
            values.Add(Convert.ChangeType(low + i * step, parameter.Type, CultureInfo.InvariantCulture));
            if (step <= 0)
                break;
        }
        return values;
    }

    private static bool IsNumeric(Type type)
        => Type.GetTypeCode(type) is >= TypeCode.SByte and <= TypeCode.Decimal;

    private void RunAddOn(AddOn addOn)
    {
        addOn.ScriptBase = new HostAdapter(addOn, market);
        addOn.WindowProvider = new ConsoleWindowProvider();
        Initialize(addOn);

        var item = addOn.CreateMenuItemSafe();
        Console.WriteLine($"  menu item: {Text(item)}");
        Report(addOn, "CreateMenuItem");

        addOn.OnShutdownSafe();
        Console.WriteLine("  shut down");
        Report(addOn, "OnShutdown");
    }

    #endregion

    /// <summary>
    /// Scripts without symbol and bars are initialized on their own.
    /// </summary>
    private void Initialize(Script script)
    {
        script.InitializeSafe();
        script.IsInitialized = true;
        Report(script, "Initialize");
    }

    /// <summary>
    /// A host call into script code that has no Safe* form: what it throws becomes the script's
    /// error.
    /// </summary>
    private static void Guard(Script script, Action action) => Guard(script, () => { action(); return 0; }, 0);

    private static T Guard<T>(Script script, Func<T> call, T fallback)
    {
        try
        {
            return call();
        }
        catch (Exception ex)
        {
            script.Exception = ex;
            return fallback;
        }
    }

    /// <summary>
    /// Prints a script's error, and its child scripts', once each.
    /// </summary>
    private void Report(Script script, string during)
    {
        foreach (var child in script.Children.ToList())
            Report(child, during);

        if (script.Exception is not { } ex || !_reported.Add(ex))
            return;

        Console.WriteLine($"  error ({script.GetType().Name}, {during}): {ex.GetType().Name}: {ex.Message}");
    }

    private static string Time(DateTime time) => time.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);

    private static string Num(double value) => PaperTrading.Num(value);

    private static string Text(object? value) => value switch
    {
        null => "null",
        double d => Num(d),
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => value.ToString() ?? "",
    };
}
