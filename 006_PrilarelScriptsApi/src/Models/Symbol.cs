/*
 * Describes a tradable instrument and does price and volume arithmetic from its tick size, tick
 * value, decimals and minimum volume. Equality ignores those numeric settings and compares
 * identity fields only.
 */
using Prilarel.Core.Enums;
using Prilarel.Scripts.Api.Enums;
using Prilarel.Scripts.Api.Interfaces;

namespace Prilarel.Scripts.Api.Models;

public class Symbol : ISymbol
{
	public string Code { get; }
    public string Description { get; }
    public required double TickSize { get; init; }
    public required double TickValue { get; init; }
    public required int Decimals { get; init; }
    public required string CurrencyCode { get; init; }
    public required IExchangeCalendar ExchangeCalendar { get; init; }
    public decimal MinimumVolume { get; init; } = 1;
    /// <summary>
    /// With TickSize 0.25, TicksPerPoint is 4, PointSize is 1 and, with TickValue 12.5, PointValue
    /// is 50.
    /// </summary>
    public double TicksPerPoint => 1 / TickSize;
    public double PointSize => TicksPerPoint * TickSize;
    public double PointValue => TicksPerPoint * TickValue;
    public InstrumentType Type { get; set; }
    public Exchange Exchange { get; set; }

    internal Symbol(string code, Exchange exchange, string description, InstrumentType symbolType)
    {
        Code = code;
        Exchange = exchange;
        Description = description;
        Type = symbolType;
    }

	/// <summary>
	/// Snaps to the nearest tick, then rounds to Decimals to remove floating error. Math.Round
	/// defaults to rounding halves to even, so 1.125 with tick 0.25 gives 4.5 ticks, then 4 ticks,
	/// then 1.0.
	/// </summary>
	public double RoundToTick(double value) => Math.Round(Math.Round(value / TickSize) * TickSize, Decimals);
	public string FormatPrice(double price) => RoundToTick(price).ToString($"F{Decimals}");

    /// <summary>
    /// Rounds a volume to a whole multiple of MinimumVolume. With MinimumVolume 0.5, volume 2.7
    /// gives 5.4 multiples, which becomes 2.5 for ToNearest or Down and 3.0 for Up.
    /// </summary>
    public decimal NormalizeVolume(double volume, RoundingMode roundingMode)
    {
        if (volume < (double)decimal.MinValue || volume > (double)decimal.MaxValue)
            return decimal.Zero;

        // NaN, a zero MinimumVolume, an int overflow or an unknown rounding mode all throw here
        // and end up returning zero.
        try
        {
            var value = Convert.ToDecimal(volume) / this.MinimumVolume;
            int multiple = roundingMode switch
            {
                RoundingMode.ToNearest => (int)Math.Round(value),
                RoundingMode.Up => (int)Math.Ceiling(value),
                RoundingMode.Down => (int)Math.Floor(value),
                _ => throw new ArgumentOutOfRangeException(nameof(roundingMode))
            };

            return multiple * MinimumVolume;
        }
        catch
        {
            return decimal.Zero;
        }
    }

	/// <summary>
	/// Type and Exchange are settable, so changing them changes both equality and hash.
	/// </summary>
	public override bool Equals(object? obj)
	{
		if (obj is not Symbol symbol) return false;

		return Code == symbol.Code
			&& Exchange == symbol.Exchange
			&& Type == symbol.Type
			&& Description == symbol.Description
			&& CurrencyCode == symbol.CurrencyCode;
	}

	/// <summary>
	/// Uses the same fields as Equals, so equal symbols hash alike.
	/// </summary>
	public override int GetHashCode() => HashCode.Combine(Code, Exchange, Type, Description, CurrencyCode);
}
