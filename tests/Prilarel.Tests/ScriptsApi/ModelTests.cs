/*
 * Checks the script API's value models: colour parsing from hex and names with Green as the
 * fallback, symbol equality, price rounding to the tick, volume normalisation that returns 0 on
 * failure, and the sign of an order direction as an int. NewSymbol builds the symbol with a 0.25
 * tick and 2 decimals that the symbol tests share.
 */
using Prilarel.Core.Enums;
using Prilarel.Scripts.Api;
using Prilarel.Scripts.Api.Enums;
using Prilarel.Scripts.Api.Models;
using DrawingColor = System.Drawing.Color;

namespace Prilarel.Tests.ScriptsApi;

public class ModelTests
{
    /// <summary>
    /// Six hex digits get alpha 255, three digits are doubled (f80 to ff8800) even after a leading
    /// space, and eight digits put alpha first; names are tried next, and text that is neither,
    /// including five hex digits, becomes Green (0, 128, 0).
    /// </summary>
    [Theory]
    [InlineData("#ff8800", 255, 255, 136, 0)]
    [InlineData(" f80", 255, 255, 136, 0)]
    [InlineData("80ff0000", 128, 255, 0, 0)]
    [InlineData("SkyBlue", 255, 135, 206, 235)]
    [InlineData("nonsense", 255, 0, 128, 0)]
    [InlineData("12345", 255, 0, 128, 0)]
    public void Color_parses_hex_then_names_and_falls_back_to_Green(string text, byte a, byte r, byte g, byte b)
    {
        Color color = text;

        Assert.Equal(new Color(a, r, g, b), color);
    }

    [Fact]
    public void Color_failures_give_Empty_or_the_fallback()
    {
        Assert.False(Color.TryParse("nope", null, out var color));
        Assert.Equal(Color.Empty, color);
        Assert.False(Color.TryParseHex("#", out _));
        // FromName falls back to the second name when the first is unknown, and to Empty when no
        // fallback is given.
        Assert.Equal(Color.FromDrawingColor(DrawingColor.Blue), Color.FromName("nope", "Blue"));
        Assert.Equal(Color.Empty, Color.FromName("nope"));
        Assert.Equal("#80ff0000", Color.FromArgb(128, 255, 0, 0).Hex);
        // Converting a byte array of the wrong length throws.
        Assert.Throws<InvalidOperationException>(() => (Color)new byte[] { 1, 2 });
    }

    [Fact]
    public void Predefined_colors_are_distinct()
    {
        // Every public static field is read as a Color, so a static field of another type would
        // break this cast.
        var colors = typeof(Color).GetFields().Where(f => f.IsStatic).Select(f => (Color)f.GetValue(null)).ToList();

        Assert.Equal(colors.Count, colors.Distinct().Count());
    }

    [Fact]
    public void Equal_symbols_are_one_key()
        => Assert.Single(new HashSet<Symbol> { NewSymbol(1), NewSymbol(1) });

    /// <summary>
    /// With tick 0.25, 101.13 is 0.13 above 101.0 and 0.12 below 101.25, so it rounds up; 101.12
    /// rounds down, and -0.3 goes to -0.25, which is 0.05 away.
    /// </summary>
    [Theory]
    [InlineData(101.13, 101.25)]
    [InlineData(101.12, 101.0)]
    [InlineData(-0.3, -0.25)]
    public void Symbol_rounds_to_tick(double value, double expected)
    {
        Assert.Equal(expected, NewSymbol(0.25m).RoundToTick(value));
        Assert.Equal(expected.ToString("F2"), NewSymbol(0.25m).FormatPrice(value));
    }

    /// <summary>
    /// Failures return 0: NaN, 1e30, which lies beyond the decimal range, a zero minimum, and an
    /// undefined rounding mode.
    /// </summary>
    [Theory]
    [InlineData(1.237, RoundingMode.Down, 0.01, 1.23)]
    [InlineData(1.232, RoundingMode.Up, 0.01, 1.24)]
    [InlineData(1.236, RoundingMode.ToNearest, 0.01, 1.24)]
    [InlineData(7, RoundingMode.ToNearest, 5, 5)]
    [InlineData(double.NaN, RoundingMode.Down, 0.01, 0)]
    [InlineData(1e30, RoundingMode.Down, 1, 0)]
    [InlineData(1.5, RoundingMode.Down, 0, 0)]
    [InlineData(1.5, (RoundingMode)9, 1, 0)]
    public void Symbol_normalizes_volume_and_gives_zero_on_failure(double volume, RoundingMode mode, double minimum, double expected)
        => Assert.Equal((decimal)expected, NewSymbol((decimal)minimum).NormalizeVolume(volume, mode));

    [Theory]
    [InlineData(OrderDirection.Long, 1)]
    [InlineData(OrderDirection.Short, -1)]
    public void Order_direction_as_int(OrderDirection direction, int expected)
        => Assert.Equal(expected, direction.AsInt());

    /// <summary>
    /// Equal arguments give equal symbols; only the minimum volume varies between tests.
    /// </summary>
    internal static Symbol NewSymbol(decimal minimumVolume) => new("ES", default, "E-mini", InstrumentType.PerpetualContract)
    {
        TickSize = 0.25,
        TickValue = 12.5,
        Decimals = 2,
        CurrencyCode = "USD",
        ExchangeCalendar = null,
        MinimumVolume = minimumVolume,
    };
}
