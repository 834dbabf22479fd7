using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prilarel.Core;
using Prilarel.Core.Data;
using Prilarel.Scripts.Api.Adapters;
using Prilarel.Scripts.Api.Interfaces;
using Prilarel.Scripts.Api.Models;

namespace Prilarel.Scripts.Api.Bases;

/// <summary>
/// Provides an abstract base class for scripts that operate on a specific symbol.
/// </summary>
public abstract class SymbolScript : Script
{
    private BarSeries? _bars;

    /// <summary>
    /// Gets or initializes the time series data for the bars associated with this script.
    /// </summary>
    public BarSeries Bars
    {
        get => _bars!;
        init => _bars = value;
    }

    /// <summary>
    /// Portfolio time only moves forward. Equal or earlier values are ignored, so each due delayed
    /// action runs once, on the advance that reaches it.
    /// </summary>
    public DateTime PortfolioTimeUtc
    {
        get => _portfolioTimeUtc;
        internal set
        {
            if (value <= _portfolioTimeUtc) return;
            _portfolioTimeUtc = value;

            lock (_pendingDelayedActions)
            {
                // Iterates backwards so RemoveAt does not shift entries not yet visited. Due
                // actions run under the lock in reverse queue order. An action that throws stays
                // queued and stops the rest.
                for (int i = _pendingDelayedActions.Count - 1; i >= 0; i--)
                {
                    if (_pendingDelayedActions[i].ExecutionTimeUtc > value)
                        continue;

                    _pendingDelayedActions[i].Action();
                    _pendingDelayedActions.RemoveAt(i);
                }
            }

            // The hook runs after the due actions and outside the lock.
            OnCurrentPortfolioTimeUpdated(value);
        }
    }
    private DateTime _portfolioTimeUtc = DateTime.MinValue;

    /// <summary>
    /// Gets a value indicating whether the item is in realtime mode.
    /// </summary>
    public bool IsRealtime { get; internal set; }

    /// <summary>
    /// Provides a mechanism to safely cast the underlying script base to a symbol-aware adapter.
    /// </summary>
    [GeneratorIgnore]
    internal ISymbolScriptBaseAdapter ScriptBaseWithSymbol => GetScriptBase() as ISymbolScriptBaseAdapter;
    /// <summary>
    /// Counts as dummy when no symbol-aware adapter is reachable anywhere up the parent chain.
    /// </summary>
    [ForceWrap]
    internal bool IsDummy => ScriptBaseWithSymbol?.IsDummy ?? true;

    /// <summary>
    /// Cached per BarSeriesInfo key, so requests whose keys compare equal share one series and one
    /// BarUpdated subscription.
    /// </summary>
    internal ConcurrentDictionary<BarSeriesInfo, BarSeries> AdditionalBarSeries { get; } = [];

    private readonly List<(DateTime ExecutionTimeUtc, Action Action)> _pendingDelayedActions = [];

    /// <summary>
    /// A script created while another SymbolScript initializes shares that script's bars.
    /// </summary>
    internal SymbolScript()
    {
        if (Initializer is SymbolScript scriptWithBars)
        {
            Bars = scriptWithBars.Bars;
        }

        // Collects parameter properties typed as double series. Initialize later points any that
        // are still null at the Close series.
        var properties = Parameters.Values
            .Select(parameter => parameter.Property)
            .Where(property => property != null && IsInputSeries(property.PropertyType));

        InputSeries.AddRange(properties);
    }

    /// <summary>
    /// Retrieves the script adapter from the current context, traversing the parent hierarchy if necessary.
    /// </summary>
    /// <remarks>
    /// This method checks the current script base first and then recursively searches through parent contexts.
    /// It is useful when a script adapter is not directly set on the current context but may be available up the
    /// hierarchy.
    /// </remarks>
    /// <returns>
    /// An <see cref="IScriptBaseAdapter"/> instance representing the script adapter from the current context or one of its
    /// parents, or <c>null</c> if no adapter is found.
    /// </returns>
    private IScriptBaseAdapter? GetScriptBase()
    {
        // Walks up the parents until one has an adapter, so child scripts use their nearest
        // ancestor's.
        var scriptBase = ScriptBase;
        Script script = this;

        while (scriptBase == null && script.Parent != null)
        {
            script = script.Parent;
            scriptBase = script.ScriptBase;
        }

        return scriptBase;
    }

    internal void Initialize(IChart chart, BarSeries bars, bool isReinitializationRequired = false)
    {
        // Clearing the bars lets the new bars argument be adopted below instead of the old series.
        if (isReinitializationRequired)
        {
            IsInitialized = false;
            _bars = null;
        }

        if (IsInitialized)
        {
            return;
        }

        // The lock is held for the whole initialization, so this script stays on top of
        // _initializers and scripts created meanwhile become its children. Monitor is reentrant,
        // so child initialization below can take it again on this thread.
        lock (_initializers)
        {
            // Bars already set at construction or inherited from an initializer take precedence
            // over the argument.
            _bars ??= bars;
            _initializers.Add(this);

            if (this is Indicator indicator)
            {
                indicator.Chart = chart;

                // Default all input series parameters to the Close series.
                foreach (var input in InputSeries)
                {
                    if (input.GetValue(this) == null)
                    {
                        input.SetValue(this, bars.Close);
                    }
                }
            }

            this.InitializeSafe();
            ScriptBase?.Initialize();

            // In case any reinitialization has occurred, we need to initialize the children as well.
            foreach (var child in Children.ToArray())
            {
                if (child is Indicator childIndicator)
                {
                    // Children get the same chart and bars. Ones already initialized return early.
                    childIndicator.Initialize(chart, bars);
                }
            }

            _initializers.Remove(this);
        }

        IsInitialized = true;
    }

    protected virtual void OnCurrentPortfolioTimeUpdated(DateTime dateTimeUtc)
    {
    }

    protected void QueueDelayedAction(DateTime executionTimeUtc, Action action)
    {
        // Due by the clock in realtime, and by portfolio time when running over past bars.
        if (executionTimeUtc <= (IsRealtime ? DateTime.UtcNow : PortfolioTimeUtc))
        {
            action();
        }
        else if (IsRealtime)
        {
            // We can print information from this method, but do not do any trading logic here, because you would not be able to predict when it'll happen.
            _ = Task.Delay(executionTimeUtc - DateTime.UtcNow).ContinueWith(_ => action());
        }
        else
        {
            lock (_pendingDelayedActions)
            {
                _pendingDelayedActions.Add((executionTimeUtc, action));
            }
        }
    }

    private BarSeries CreateBars(BarSeriesInfo barSeriesInfo)
    {
        var bars = ScriptBaseWithSymbol.GetBars(barSeriesInfo);
        // Each bar update advances portfolio time to the bar's end, which also runs any delayed
        // actions now due.
        bars.BarUpdated += (e) => PortfolioTimeUtc = e.Bar.EndTime;
        return bars;
    }

    private BarSeries CreateBrokenBars(BarSeriesInfo barSeriesInfo)
    {
        var bars = ScriptBaseWithSymbol.GetBrokenBars(barSeriesInfo);
        bars.BarUpdated += (e) => PortfolioTimeUtc = e.Bar.EndTime;
        return bars;
    }

    private SymbolInfo GetDefaultSymbolInfo()
    {
        return new SymbolInfo
        {
            SymbolCode = Bars.Symbol.Code,
            Exchange = Bars.Symbol.Exchange,
            InstrumentType = Bars.Symbol.Type,
            Contract = Bars.ContractSettings,
        };
    }

    protected virtual Symbol? GetSymbol(SymbolInfo symbolParams)
    {
        return ScriptBaseWithSymbol?.GetSymbol(symbolParams);
    }

    /// <param name="barSeriesInfo">
    /// Allows for custom parameters to define the bar parameters. <para/>
    /// Any unspecified parameters will be overwritten with the parameters of the current chart for convenience.
    /// </param>
    /// <returns>The requested bar data that will be updated in realtime.</returns>
    [ForceWrap]
    protected BarSeries GetBars(BarSeriesInfo barSeriesInfo)
    {
        // Unset fields are filled in place on the caller's object from the chart bars, and that
        // mutated object then becomes the cache key.
        if (Bars != null)
        {
            barSeriesInfo.BarType ??= Bars.BarType;
            barSeriesInfo.IsETH ??= Bars.IsETH;
            barSeriesInfo.Period ??= Bars.Period;
            barSeriesInfo.SymbolInfo ??= new SymbolInfo
            {
                SymbolCode = Bars.Symbol.Code,
                Exchange = Bars.Symbol.Exchange,
                InstrumentType = Bars.Symbol.Type,
                Contract = Bars.ContractSettings,
            };
        }

        return AdditionalBarSeries.GetOrAdd(barSeriesInfo, CreateBars);
    }

    /// <param name="barSeriesInfo">
    /// Allows for custom parameters to define the bar parameters. <para/>
    /// Any unspecified parameters will be overwritten with the parameters of the current chart for convenience.
    /// </param>
    /// <returns>The requested bar data that will be updated in realtime.</returns>
    protected BarSeries GetBrokenBars(BarSeriesInfo barSeriesInfo)
    {
        // IsBroken is set on the caller's object itself before it is used as the cache key.
        barSeriesInfo.IsBroken = true;  // Set IsBroken to true to ensure we are getting broken bars

        if (Bars != null)
        {
            barSeriesInfo.BarType ??= Bars.BarType;
            barSeriesInfo.IsETH ??= Bars.IsETH;
            barSeriesInfo.Period ??= Bars.Period;
            barSeriesInfo.SymbolInfo ??= new SymbolInfo
            {
                SymbolCode = Bars.Symbol.Code,
                Exchange = Bars.Symbol.Exchange,
                InstrumentType = Bars.Symbol.Type,
                Contract = Bars.ContractSettings,
            };
        }

        return AdditionalBarSeries.GetOrAdd(barSeriesInfo, CreateBrokenBars);
    }

    /// <summary>
    /// Gets the L2 ticks and quotes for instrument.
    /// </summary>
    /// <param name="symbolInfo">
    /// Allows for custom parameters to define the symbol parameters. <para/>
    /// If not specified, the symbol of the bar series will be used.
    /// </param>
    /// <returns>The L2 quote updates for the specified symbol, updating in realtime.</returns>
    protected IL2QuoteUpdates GetL2QuoteUpdates(SymbolInfo? symbolInfo = null)
    {
        // The default symbol is taken from the chart bars, so Bars must be set when symbolInfo is
        // omitted.
        symbolInfo ??= GetDefaultSymbolInfo();
        // Throws ArgumentNullException when no symbol-aware adapter is reachable, rather than
        // failing on a null dereference.
        ArgumentNullException.ThrowIfNull(ScriptBaseWithSymbol, nameof(ScriptBaseWithSymbol));
        return ScriptBaseWithSymbol.GetL2QuoteUpdates(symbolInfo);
    }

    /// <summary>
    /// Retrieves the latest Depth of Market (DOM) data.
    /// </summary>
    /// <returns>An object implementing the <see cref="IDom"/> interface that represents the current DOM.</returns>
    protected IDom GetDom()
    {
        ArgumentNullException.ThrowIfNull(ScriptBaseWithSymbol, nameof(ScriptBaseWithSymbol));
        return ScriptBaseWithSymbol.GetDom();
    }
}
