// Stand-in for the trading platform: the adapter that connects a script to its host. It gives
// symbol scripts the CSV's symbol and bars, prints what scripts write to the output window and
// the alerts they raise.
using Prilarel.Core.Data;
using Prilarel.Scripts.Api.Adapters;
using Prilarel.Scripts.Api.Bases;
using Prilarel.Scripts.Api.Models;

namespace Prilarel.Host;

internal class HostAdapter(Script script, HostMarket market, bool quiet = false) : ISymbolScriptBaseAdapter, IAlertAdapter
{
    public Script Script { get; } = script;
    protected HostMarket Market { get; } = market;

    /// <summary>
    /// A quiet run, such as one of an optimization's, prints nothing but errors.
    /// </summary>
    protected bool Quiet { get; } = quiet;
    public bool IsDummy => false;

    void IScriptBaseAdapter.Initialize()
    {
    }

    public void OutputWriteLine(string text) => Log($"output: {text}");

    public void PlaySound(string filePath) => Log($"alert: sound {filePath}");

    public void ShowDialog(AlertType type, string message) => Log($"alert: {type} \"{message}\"");

    protected void Log(string text)
    {
        if (!Quiet)
            Console.WriteLine($"  {text}");
    }

    public Symbol GetSymbol(SymbolInfo symbolInfo)
        => symbolInfo.SymbolCode == null || symbolInfo.SymbolCode == Market.Symbol.Code
            ? Market.Symbol
            : throw new NotSupportedException($"the host stand-in has only the symbol {Market.Symbol.Code}");

    /// <summary>
    /// A request for the CSV's own symbol and period is served with the script's bars; the
    /// stand-in has no other data.
    /// </summary>
    public BarSeries GetBars(BarSeriesInfo barSeriesInfo)
    {
        if (Script is SymbolScript { Bars: { } bars }
            && (barSeriesInfo.SymbolInfo?.SymbolCode ?? Market.Symbol.Code) == Market.Symbol.Code
            && (barSeriesInfo.Period == null || barSeriesInfo.Period.Equals(bars.Period)))
        {
            return bars;
        }

        throw new NotSupportedException($"the host stand-in has only the bars of {Market.Name}");
    }

    public BarSeries GetBrokenBars(BarSeriesInfo barSeriesInfo) => GetBars(barSeriesInfo);

    public IDom GetDom() => throw new NotSupportedException("the host stand-in has no market depth");

    public IL2QuoteUpdates GetL2QuoteUpdates(SymbolInfo symbolInfo) => throw new NotSupportedException("the host stand-in has no level 2 quotes");
}
