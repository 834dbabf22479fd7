/*
 * Identifies a bar by a UTC time plus an index that orders several bars sharing that time.
 * Comparison checks the time first and then the index. The operators and the neighbour methods all
 * follow that order, with MinId and MaxId as its two ends.
 */
using System;
using System.Diagnostics.CodeAnalysis;


namespace Prilarel.Core.Data;


[GeneratorIgnore]
public readonly record struct BarId
            : IComparable<BarId>
{
    /// <summary>
    /// These are the lowest and highest ids under CompareTo, and GetPrevious and GetNext return
    /// them at the ends instead of overflowing the time or the index.
    /// </summary>
    public static readonly BarId MinId = new(DateTimeOffset.MinValue, timeRelativeIndex: 0);
    public static readonly BarId MaxId = new(DateTimeOffset.MaxValue, timeRelativeIndex: long.MaxValue);

    public required long TimeRelativeIndex { get; init; }

    public required DateTimeOffset TimeUtc { get; init; }

    [SetsRequiredMembers]
    public BarId(DateTimeOffset timeUtc, long timeRelativeIndex = 0)
    {
        TimeUtc = timeUtc;
        TimeRelativeIndex = timeRelativeIndex;
    }

    /// <summary>
    /// Steps back one index. From index 0 it moves one tick earlier at index long.MaxValue, so (t,
    /// 0) becomes (t minus one tick, long.MaxValue). At DateTimeOffset.MinValue with index 0 it
    /// returns MinId.
    /// </summary>
    public BarId GetPrevious()
    {
        return TimeRelativeIndex == 0L 
            ? TimeUtc.Equals(DateTimeOffset.MinValue)
                ? MinId
                : new BarId(TimeUtc.AddTicks(-1L), timeRelativeIndex: long.MaxValue)
            : new BarId(TimeUtc, TimeRelativeIndex - 1L);
    }
    
    /// <summary>
    /// Mirrors GetPrevious: (t, long.MaxValue) becomes (t plus one tick, 0), and
    /// DateTimeOffset.MaxValue at long.MaxValue returns MaxId.
    /// </summary>
    public BarId GetNext()
    {
        return TimeRelativeIndex == long.MaxValue
            ? TimeUtc.Equals(DateTimeOffset.MaxValue)
                ? MaxId
                : new BarId(TimeUtc.AddTicks(1L), timeRelativeIndex: 0L)
            : new BarId(TimeUtc, TimeRelativeIndex + 1L);
    }

    /// <summary>
    /// A tie on time falls back to the index, so (t, 1) sorts after (t, 0) but before any later
    /// time.
    /// </summary>
    public int CompareTo(BarId other)
    {
        int result = TimeUtc.CompareTo(other.TimeUtc);
        return result != 0 ? result : TimeRelativeIndex.CompareTo(other.TimeRelativeIndex);
    }

    public override string ToString() => $"Time: {TimeUtc}; Index: {TimeRelativeIndex}";
    
    #region Comparison operators
    public static bool operator <(BarId left, BarId right) 
        => left.CompareTo(right) < 0;

    public static bool operator <=(BarId left, BarId right) 
        => left.CompareTo(right) <= 0;

    public static bool operator >(BarId left, BarId right) 
        => left.CompareTo(right) > 0;
    
    public static bool operator >=(BarId left, BarId right) 
        => left.CompareTo(right) >= 0;
    #endregion
}
