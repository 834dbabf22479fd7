/*
 * Range checks for comparable values: Clamp limits a value, CompareToRange places it below (-1),
 * inside (0) or above (1) a range, and InRange tests for 0. A min greater than max throws, except
 * in the ValueRange form, which reads it as a wrapped range.
 */
namespace Prilarel.Model.Shared;

public static class RangeOperationExtensions
{
	public static T Clamp<T>(this T value, T min, T max)
		where T : IComparable<T>
	{
		// An equal min and max are allowed and pin every value to that one bound.
		if (min.CompareTo(max) == 1)
			throw new ArgumentOutOfRangeException(nameof(min), "TB value range provided with min greater then max");

		if (value.CompareTo(min) == -1)
			return min;

		return value.CompareTo(max) == 1 ? max : value;
	}

	public static bool InRange<T>(this T value, T min, T max, bool inclusive)
		where T : struct, IComparable<T> =>
		CompareToRange(value, min, max, inclusive) == 0;

	public static bool InRange<T>(this T value, ValueRange<T> range, bool inclusive)
		where T : struct, IComparable<T> =>
		CompareToRange(value, range, inclusive) == 0;

	public static int CompareToRange<T>(this T value, T min, T max, bool inclusive)
		where T : struct, IComparable<T>
	{
		if (min.CompareTo(max) == 1)
			throw new ArgumentOutOfRangeException(nameof(min), "TB value range provided with min greater then max");

		var minComarisonResult = value.CompareTo(min);
		var maxComarisonResult = value.CompareTo(max);

		// An exclusive bound equal to the value counts as outside on that side: 5 against 5 to 10
		// exclusive gives -1, and 10 gives 1.
		switch (minComarisonResult)
		{
			case -1:
				return -1;
			case 0 when inclusive:
				return 0;
			case 0:
				return -1;
			default:
			{
				switch (maxComarisonResult)
				{
					case 1:
						return 1;
					case 0 when inclusive:
						return 0;
					case 0:
						return 1;
					default:
						return 0;
				}
			}
		}
	}

	public static int CompareToRange<T>(this T value, ValueRange<T> range, bool inclusive)
		where T : struct, IComparable<T> =>
		range.Min.CompareTo(range.Max) == 1
			// A wrapped range holds what its gap, Max to Min with the other inclusiveness, does not;
			// a value in the gap counts as before the range, as Clamp snaps it to Min.
			? (value.CompareToRange(range.Max, range.Min, !inclusive) == 0 ? -1 : 0)
			: value.CompareToRange(range.Min, range.Max, inclusive);
}
