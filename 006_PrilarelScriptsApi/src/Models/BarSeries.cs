using Prilarel.Core.Models;
using Prilarel.Scripts.Api.Bases;
using Prilarel.Scripts.Api.Interfaces;

namespace Prilarel.Scripts.Api.Models;

/// <summary>
/// The bars of one symbol. Written like any <see cref="Series{TItem}"/>: writing at
/// <see cref="Series{TItem}.Count"/> appends a bar, writing an existing index replaces it, and
/// every write raises <see cref="BarUpdated"/>.
/// </summary>
public class BarSeries : Series<Bar>
{
    /// <summary>
    /// The price series are views over the bars, so they grow with them. Reads past the end give
    /// NaN, like a <see cref="DataSeries"/>.
    /// </summary>
    public BarSeries(Symbol symbol, BarPeriod period)
    {
        // Bars belong to no indicator, so reading them never starts a calculation.
        Owner = null;
        Symbol = symbol;
        Period = period;
        Open = this.Select(bar => bar?.Open ?? double.NaN);
        High = this.Select(bar => bar?.High ?? double.NaN);
        Low = this.Select(bar => bar?.Low ?? double.NaN);
        Close = this.Select(bar => bar?.Close ?? double.NaN);
        Volume = this.Select(bar => bar?.Volume ?? double.NaN);
    }

    public Symbol Symbol { get; set; }
    public bool IsETH { get; set; }
    public ContractSettings ContractSettings { get; set; }
    public BarType BarType { get; init; }
    public BarPeriod Period { get; }

    public ISeries<double> Open { get; }
    public ISeries<double> High { get; }
    public ISeries<double> Low { get; }
    public ISeries<double> Close { get; }
    public ISeries<double> Volume { get; }

    /// <summary>
    /// Raised after each bar is added or replaced.
    /// </summary>
    public event Action<BarUpdatedEventArgs> BarUpdated;

    /// <inheritdoc/>
    public override Bar this[int index]
    {
        get => base[index];
        set
        {
            base[index] = value;
            BarUpdated?.Invoke(new BarUpdatedEventArgs(value));
        }
    }
}

/// <summary>
/// The bar that was added or replaced.
/// </summary>
public record BarUpdatedEventArgs(Bar Bar);
