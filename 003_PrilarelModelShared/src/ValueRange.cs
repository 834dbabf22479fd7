/*
 * Models an interval of a comparable value type in which Max below Min marks a wrapped range. Its
 * set-like operations return arrays because a result can split into two pieces. Union and
 * Intersect first swap operands so that a wrapped range is handled as the receiver, then branch on
 * whether both, one or neither range wraps. Except is expressed as intersection with the
 * swapped-ends range.
 */
using System.Diagnostics;

namespace Prilarel.Model.Shared;

[DebuggerDisplay("{Min} - {Max}")]
public record ValueRange<T>(T Min, T Max) where T : struct, IComparable<T>
{
    /// <summary>
    /// Record equality includes IsEmpty, so Empty differs from a plain new(default, default).
    /// </summary>
    public readonly static ValueRange<T> Empty = new(default, default) { IsEmpty = true };
    public bool IsWrapped { get; } = Max.CompareTo(Min) < 0;
    public bool IsEmpty { get; protected init; }

    public bool Contains(T value, bool inclusive) => value.InRange(this, inclusive);
    /// <summary>
    /// A wrapped range returns a contained value unchanged and maps anything outside it to Min.
    /// </summary>
    public T Clamp(T value) => IsWrapped ? (Contains(value, true) ? value : Min) : value.Clamp(Min, Max);

    public ValueRange<T> Inverse() => new(Max, Min);

    /// <summary>
    /// Performs an operation equivalent to the set union of this interval with the given <paramref name="otherRange"/>.
    /// </summary>
    public ValueRange<T>[] Union(ValueRange<T> otherRange)
    {
        if (!IsWrapped && otherRange.IsWrapped)
            return otherRange.Union(this);

        if (!Contains(otherRange.Min, true) && !Contains(otherRange.Max, true))
            return [this, otherRange];

        if (IsWrapped && otherRange.IsWrapped)
            return [new ValueRange<T>(new[] { Min, otherRange.Min }.Min(), new[] { Max, otherRange.Max }.Max())];
        // E.g. 1-5 with 3-8: 3 lies in 1-5, so the result is the single range 1-8.
        if (!IsWrapped && !otherRange.IsWrapped)
            return [new ValueRange<T>(new[] { Min, otherRange.Min }.Min(), new[] { Max, otherRange.Max }.Max())];
        return [otherRange.Min.CompareTo(Max) <= 0 ? new(Min, new[] { Max, otherRange.Max }.Max()) : new(new[] { Min, otherRange.Min }.Min(), Max)];
    }

    /// <summary>
    /// Performs an operation equivalent to the set intersection of this interval with the given <paramref name="otherRange"/>.
    /// </summary>
    public ValueRange<T>[] Intersect(ValueRange<T> otherRange)
    {
        if (!IsWrapped && otherRange.IsWrapped)
            return otherRange.Intersect(this);

        if (!Contains(otherRange.Min, false) && !Contains(otherRange.Max, false) && !otherRange.Contains(Min, false) && !otherRange.Contains(Max, false) && this != otherRange)
            return [ValueRange<T>.Empty];

        // E.g. 1-5 with 3-8 takes the larger start and the smaller end, giving 3-5.
        if (!IsWrapped && !otherRange.IsWrapped)
            return [new(new[] { Min, otherRange.Min }.Max(), new[] { Max, otherRange.Max }.Min())];

        if (IsWrapped && otherRange.IsWrapped)
            return [new ValueRange<T>(new[] { Min, otherRange.Min }.Max(), new[] { Max, otherRange.Max }.Min())];

        if (Contains(otherRange.Min, false) && Contains(otherRange.Max, false)) // b   d  a   c 
            throw new NotImplementedException();

        return [Contains(otherRange.Min, false) ? new(otherRange.Min, new[] { Max, otherRange.Max }.Min()) : new(new[] { Min, otherRange.Min }.Max(), otherRange.Max)];
    }

    public ValueRange<T>[] Except(ValueRange<T> otherRange) => Intersect(otherRange.Inverse());

    // more readable compared to record printMembers
    public override string ToString() => $"{Min} - {Max}";
}
