/*
 * Offers LINQ-style helpers for comparing sets, finding the most frequent item, enumerating
 * fixed-size combinations and computing weighted statistics. WeightedStdDev builds on
 * WeightedAverage, and StdDev calls WeightedStdDev with unit weights.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prilarel.Model.Shared;

public static class LinqExtensions
{
	/// <summary>
	/// Order and duplicates are ignored, so {1, 1, 2} matches {2, 1}.
	/// </summary>
	public static bool IsIdenticalSet<TItem>(this IEnumerable<TItem> set1, IEnumerable<TItem> set2)
	{
		HashSet<TItem> firstSet = new HashSet<TItem>(set1);
		HashSet<TItem> secondSet = new HashSet<TItem>(set2);
		return firstSet.SetEquals(secondSet);
	}

	/// <summary>
	/// The first set is the reference and each later set is compared to it; an empty or single-set
	/// sequence gives true.
	/// </summary>
	public static bool AllSetsIdentical<TItem>(this IEnumerable<IEnumerable<TItem>> sets)
	{
		HashSet<TItem> firstSet = null;
		foreach (IEnumerable<TItem> set in sets)
		{
			if (firstSet == null)
			{
				firstSet = new HashSet<TItem>();
				foreach (TItem item in set)
				{
					firstSet.Add(item);
				}
				continue;
			}
			if (!IsIdenticalSet(firstSet, set))
			{
				return false;
			}
		}
		return true;
	}

	public static TItem? Mode<TItem>(this IEnumerable<TItem> items)
	{
		TItem[] itemsArr = items.ToArray();
		if (itemsArr.Length == 0)
		{
			return default(TItem);
		}
		// Ties go to the value seen first, because GroupBy keeps first-appearance order and MaxBy
		// returns the first maximum; [3, 1, 1, 3, 2] gives 3.
		return itemsArr.GroupBy(item => item).MaxBy(g => g.Count()).FirstOrDefault();
	}

	/// <summary>
	/// Yields every combination of size positions in lexicographic index order, each as a new
	/// array. With 4 items and size 2 the indices are 01, 02, 03, 12, 13, 23. A size outside 1 to
	/// the item count yields nothing.
	/// </summary>
	public static IEnumerable<T[]> GetSubsets<T>(this IEnumerable<T> items, int size)
	{
		T[] itemsArr = items.ToArray();
		if (size <= 0 || size > itemsArr.Length)
		{
			yield break;
		}
		int[] indices = Enumerable.Range(0, size).ToArray();
		int lastIndex = size - 1;
		while (indices[0] <= itemsArr.Length - size)
		{
			yield return indices.Select(index => itemsArr[index]).ToArray();
			indices[lastIndex]++;
			for (int i = lastIndex; i > 0; i--)
			{
				// Slot i went past its highest allowed index, so the carry goes into slot i - 1
				// and the slots to its right restart consecutively; [0, 4] becomes [1, 2].
				if (indices[i] >= itemsArr.Length - (lastIndex - i))
				{
					indices[i - 1]++;
					for (int j = i; j <= lastIndex; j++)
					{
						indices[j] = indices[j - 1] + 1;
					}
				}
			}
		}
	}

	public static double WeightedSum<T>(this IEnumerable<T> items, Func<T, double> selector, Func<T, double> weightSelector)
	{
		double sum = 0.0;
		foreach (T item in items)
		{
			double weight = weightSelector(item);
			sum += selector(item) * weight;
		}
		return sum;
	}

	public static double WeightedAverage<T>(this IEnumerable<T> items, Func<T, double> selector, Func<T, double> weightSelector)
	{
		double weightedSum = 0.0;
		double totalWeight = 0.0;
		foreach (T item in items)
		{
			double weight = weightSelector(item);
			totalWeight += weight;
			weightedSum += selector(item) * weight;
		}
		// The !(> 0) form makes a zero, negative or NaN total weight return 0 instead of dividing.
		if (!(totalWeight > 0.0))
		{
			return 0.0;
		}
		return weightedSum / totalWeight;
	}

	public static double WeightedStdDev<T>(this IEnumerable<T> items, Func<T, double> selector, Func<T, double> weightSelector)
	{
		T[] collection = items.ToArray();
		double avg = collection.WeightedAverage(selector, weightSelector);
		// This is the population form: squared deviations are averaged with the same weights and
		// divided by the total weight, not n - 1. Values 2 and 4 with equal weights give 1.
		return Math.Sqrt(collection.WeightedAverage(item => Math.Pow(selector(item) - avg, 2.0), weightSelector));
	}

	public static double StdDev<T>(this IEnumerable<T> items, Func<T, double> selector)
	{
		return items.WeightedStdDev(selector, _ => 1.0);
	}

	public static double AverageOrDefault<T>(this IEnumerable<T> items, Func<T, double> selector, double defaultValue = 0.0)
	{
		// An empty sequence returns defaultValue, where Enumerable.Average would throw
		// InvalidOperationException.
		if (!items.Any())
		{
			return defaultValue;
		}
		return items.Average(selector);
	}

	public static double AverageOrDefault<T>(this IEnumerable<T> items, Func<T, long> selector, double defaultValue = 0.0)
	{
		if (!items.Any())
		{
			return defaultValue;
		}
		return items.Average(selector);
	}
}
