using System;
using Prilarel.Scripts.Api.Bases;
using Prilarel.Scripts.Api.Enums;

namespace Prilarel.Scripts.Api.Models;

/// <summary>
/// Represents the data and settings required to define and manage a bar series on a chart.
/// </summary>
public record BarSeriesInfo()
{
    /// <summary>
    /// Gets or sets a value indicating whether the trading session is available outside regular trading hours.
    /// </summary>
    /// <remarks>
    /// "Extended Trading Hours" (ETH) sessions allow trading during non-regular trading hours, such as pre-market and after-market sessions.
    /// </remarks>
    public bool? IsETH { get; set; }

    /// <summary>
    /// This flag is internal, so scripts cannot set it. It defaults to false and nothing in this
    /// record sets it. Record equality compares every field, so two settings that differ only in
    /// this flag compare unequal.
    /// </summary>
    internal bool IsBroken { get; set; }

    /// <summary>
    /// Defines the time period for each bar in the bar series.
    /// </summary>
    public BarPeriod Period { get; set; }

    /// <summary>
    /// Gets or sets the start time of the bar series in UTC format.
    /// </summary>
    public DateTime? StartTimeUtc { get; set; }

    /// <summary>
    /// Gets or sets the end time of the bar series, expressed in Coordinated Universal Time (UTC).
    /// </summary>
    /// <remarks>
    /// By default, it is set to DateTime.MaxValue, meaning there is no specified end time.
    /// Ensure that the value is adjusted if a finite time range is required.
    /// </remarks>
    public DateTime EndTimeUtc { get; set; } = DateTime.MaxValue;

    /// <summary>
    /// Gets or sets the event that determines when bars are emitted
    /// through the bar update callback.
    /// </summary>
    public BarSeriesEvent UpdateEvent { get; set; } = BarSeriesEvent.BarUpdated;

    /// <summary>
    /// Gets or sets information about the symbol, including its properties
    /// such as price tick increment and point value.
    /// </summary>
    public SymbolInfo SymbolInfo { get; set; }

    /// <summary>
    /// Gets or sets the type of bar to be used for rendering or analysis.
    /// </summary>
    public BarType BarType { get; set; }
}
