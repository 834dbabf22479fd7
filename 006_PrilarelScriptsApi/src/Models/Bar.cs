using Prilarel.Core.Data;

namespace Prilarel.Scripts.Api.Models;

/// <summary>
/// One bar of prices and volume. A record, so bars with the same values are equal, which is how an
/// indicator notices that its last bar changed.
/// </summary>
/// <param name="BarId">The bar's id; its time is the time the bar ends.</param>
public record Bar(BarId BarId, double Open, double High, double Low, double Close, double Volume)
    : IAdjustableBar<Bar>
{
    /// <summary>
    /// The time the bar ends, in UTC.
    /// </summary>
    public DateTime EndTime => BarId.TimeUtc.UtcDateTime;

    /// <inheritdoc/>
    public Bar With(double open, double high, double low, double close)
        => this with { Open = open, High = high, Low = low, Close = close };

    /// <inheritdoc/>
    public Bar With(double open, double high, double low, double close, double volume)
        => this with { Open = open, High = high, Low = low, Close = close, Volume = volume };
}
