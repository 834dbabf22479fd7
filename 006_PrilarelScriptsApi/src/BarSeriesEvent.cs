namespace Prilarel.Scripts.Api;

/// <summary>
/// Defines the type of event that occurred in a <see cref="BarSeries"/> object.
/// </summary>
public enum BarSeriesEvent
{
    /// <summary>Event that occurs when the <see cref="BarSeries"/> object is updated.</summary>
    BarUpdated,

    /// <summary>Event that occurs when the <see cref="BarSeries"/> object is completed.</summary>
    BarCompleted
}
