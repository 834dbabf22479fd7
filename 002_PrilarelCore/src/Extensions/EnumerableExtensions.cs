/*
 * Sequence helpers: a min/max range scan, Min and Max with a fallback for empty input, string
 * joining, and a random subset drawn by a partial shuffle.
 */
using System.Linq.Expressions;
using System.Numerics;

namespace Prilarel.Core.Extensions;

public static class EnumerableExtensions
{
	/// <summary>
	/// Each item serves as both its own low and its own high value.
	/// </summary>
	public static (TSource min, TSource max) GetHighLowRange<TSource>(this IEnumerable<TSource> items)
		where TSource : struct, IComparable, IMinMaxValue<TSource>
		=> items.GetHighLowRange(i => i, i => i);

	/// <summary>
	/// The lowest lowSelector value and the highest highSelector value; an empty sequence gives
	/// (MaxValue, MinValue).
	/// </summary>
	public static (TValue min, TValue max) GetHighLowRange<TSource, TValue>(this IEnumerable<TSource> items,
		Func<TSource, TValue> lowSelector, Func<TSource, TValue> highSelector)
		where TValue : struct, IComparable, IMinMaxValue<TValue>
	{
		// Starting from the opposite extremes lets the first item replace both. For 3, 7, 5 the
		// result is (3, 7).
		var (min, max) = (TValue.MaxValue, TValue.MinValue);
		foreach (var item in items)
		{
			var (low, high) = (lowSelector(item), highSelector(item));
			if (low.CompareTo(min) < 0) min = low;
			if (high.CompareTo(max) > 0) max = high;
		}
		return (min, max);
	}
	
	/// <summary>
	/// Any() avoids the exception Min throws on an empty sequence, but the sequence is enumerated
	/// twice.
	/// </summary>
	public static double MinOrDefault<T>(this IEnumerable<T> items, Func<T,double> selector, double defaultValue = 0d)
        => items.Any() ? items.Min(selector) : defaultValue;

    public static double MaxOrDefault<T>(this IEnumerable<T> items, Func<T,double> selector, double defaultValue = 0d)
        => items.Any() ? items.Max(selector) : defaultValue;

    public static string StringJoin<TItem>(this IEnumerable<TItem> items, string delimiter)      => string.Join(delimiter, items);
    public static string StringJoin<TItem>(this IEnumerable<TItem> items, char delimiter)        => string.Join(delimiter, items);

	public static IEnumerable<T> RandomSubset<T>(this IEnumerable<T> source, int? subsetSize = null)
	{
		var array = source.ToArray();
		subsetSize ??= array.Length;

		// A null size shuffles the whole array, a negative size yields nothing, and a larger size
		// throws. Because this is an iterator, the throw happens on the first enumeration, not at
		// the call.
		if (array.Length < subsetSize)
			throw new ArgumentOutOfRangeException(nameof(subsetSize), "Subset size must be less than or equal to the source length.");

		// Fisher-Yates shuffle, partial version
		for (int i = 0, j = array.Length; i < subsetSize; i++, j--)
		{
			// j equals Length - i, so k lies between i and the end. With Length 5 and i 1, k is 1
			// to 4, and array[i] takes an item not yet chosen.
			int k = array.Length - 1 - Random.Shared.Next(j);
			(array[i], array[k]) = (array[k], array[i]);
		}

		for (int i = 0; i < subsetSize; i++)
			yield return array[i];
	}
}
