namespace Prilarel.Scripts.Api.Models;

/// <summary>
/// The period of the bars of a series. A record, so a <see cref="BarSeriesInfo"/> holding it
/// compares by value.
/// </summary>
public record BarPeriod
{
    /// <summary>
    /// The data the bars are built from.
    /// </summary>
    public enum SourceType
    {
        Ask,
        Bid,
        Trade,
        Minute,
        Day,
        Level2,
    }
}
