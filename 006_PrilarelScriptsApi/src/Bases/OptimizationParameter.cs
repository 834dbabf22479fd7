/*
 * Describes one optimizable script property and tests whether a candidate value fits it: when
 * IsNumericType holds and a Range exists, the value is checked against inclusive bounds, otherwise
 * against AllowedValues.
 */
using System;
using System.Linq;
using Prilarel.Core.Extensions;

namespace Prilarel.Scripts.Api.Bases
{
    public record OptimizationParameter(
        int Index,
        string PropertyName,
        Type Type,
        OptimizationRange? Range = null,
        object[]? AllowedValues = null)
    {
        public bool HasValue<T>(T value)
        {
            // The generic type must match exactly, so an int value tested against a double
            // parameter returns false.
            if (typeof(T) != Type)
            {
                return false;
            }
            else if (Type.IsNumericType() && Range != null)
            {
                return Range.Contains((IComparable)value!);
            }
            else
            {
                return AllowedValues.Contains(value);
            }
        }
    }

    public record OptimizationRange(IComparable ValueStep, IComparable ValueLow, IComparable ValueHigh)
    {
        public bool Contains(IComparable convertible)
        {
            // Both ends are inclusive and ValueStep is not consulted: with low 1 and high 10, both
            // 10 and 1.5 pass and 11 fails.
            return convertible.CompareTo(ValueLow) >= 0 && convertible.CompareTo(ValueHigh) <= 0;
        }
    }
}
