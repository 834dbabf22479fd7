using System;
using Prilarel.Scripts.Api.Interfaces;

namespace Prilarel.Scripts.Api.Models;

/// <summary>
/// Represents a point on a chart with a time value, numeric value, and position index.
/// </summary>
public class ChartPoint : Point, IChartPoint
{
    /// <summary>
    /// Gets the zero-based position of the point within its container.
    /// The index indicates the order in which the point appears in the collection.
    /// </summary>
    public int Index { get; }

    /// <summary>
    /// Gets or sets the time associated with this instance, typically used to represent a specific point in time for
    /// calculations or comparisons.
    /// </summary>
    public IComparable Time { get; set; }

    /// <summary>
    /// Gets or sets the value associated with this object. The value must be comparable to support sorting and equality
    /// checks.
    /// </summary>
    public IComparable Value { get; set; }
}
