/*
 * Internal extension of the script adapter that supplies market data by descriptor: symbols,
 * regular and broken bar series, L2 quote updates, an IDom, and a dummy flag.
 */
using Prilarel.Core;
using Prilarel.Core.Data;
using Prilarel.Scripts.Api.Models;

namespace Prilarel.Scripts.Api.Adapters;

[GeneratorIgnore]
internal interface ISymbolScriptBaseAdapter : IScriptBaseAdapter
{
    bool IsDummy { get; }
    IDom GetDom();
    Symbol GetSymbol(SymbolInfo symbolInfo);
    BarSeries GetBars(BarSeriesInfo barSeriesInfo);
    BarSeries GetBrokenBars(BarSeriesInfo barSeriesInfo);
    IL2QuoteUpdates GetL2QuoteUpdates(SymbolInfo symbolInfo);
}
