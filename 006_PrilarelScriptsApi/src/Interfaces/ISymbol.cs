using Prilarel.Core.Enums;
using Prilarel.Scripts.Api.Enums;

namespace Prilarel.Scripts.Api.Interfaces;

/// <summary>
/// Describes a symbol (contract specification).
/// </summary>
public interface ISymbol
{
    /// <summary>
    /// The code of the symbol.
    /// </summary>
    string Code { get; }

    /// <summary>
    /// The description of the symbol.
    /// </summary>
    string Description { get; }

    /// <summary>
    /// The tick size of the symbol.
    /// </summary>
    double TickSize { get; }

    /// <summary>
    /// The tick value of the symbol.
    /// </summary>
    double TickValue { get; }

    /// <summary>
    /// The number of ticks per point of the symbol.
    /// </summary>
    double TicksPerPoint { get; }

    /// <summary>
    /// The size of 1 point in the symbol's unit.
    /// </summary>
    double PointSize { get; }

    /// <summary>
    /// The value of 1 point in the symbol's currency units.
    /// </summary>
    double PointValue { get; }

    /// <summary>
    /// The number of digits to display after the decimal point.
    /// </summary>
    int Decimals { get; }

    /// <summary>
    /// The minimum volume value of the symbol.
    /// </summary>
    decimal MinimumVolume { get; }

    /// <summary>
    /// The currency code of the symbol.
    /// </summary>
    string CurrencyCode { get; }

    /// <summary>
    /// The type of the instrument.
    /// </summary>
    InstrumentType Type { get; set; }

    /// <summary>
    /// The exchange calendar associated with the symbol.
    /// </summary>
    IExchangeCalendar ExchangeCalendar { get; }

    /// <summary>
    /// The exchange this symbol is traded on.
    /// </summary>
    Exchange Exchange { get; }

    /// <summary>
    /// Rounds a given <paramref name="value"/> to the nearest valid tick for this instrument.
    /// </summary>
    /// <param name="value">The value to round.</param>
    /// <returns>The rounded value.</returns>
    double RoundToTick(double value);

    /// <summary>
    /// Formats a given <paramref name="price"/> value based on the instrument's formatting rules.
    /// </summary>
    /// <param name="price">The price to format.</param>
    /// <returns>The formatted price.</returns>
    string FormatPrice(double price);

    /// <summary>
    /// Normalizes a volume value according to the symbol's minimum volume step and rounding mode.
    /// </summary>
    /// <param name="volume">The volume value to normalize.</param>
    /// <param name="roundingMode">The rounding mode to use.</param>
    /// <returns>A normalized volume that respects the symbol's <see cref="MinimumVolume"/> step size.</returns>
    decimal NormalizeVolume(double volume, RoundingMode roundingMode);
}
