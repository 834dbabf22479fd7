using System;
using System.Collections.Generic;
using System.Linq;

namespace Prilarel.Model.Shared;

public static class LinqExtensions
{
	public static bool IsIdenticalSet<TItem>(this IEnumerable<TItem> set1, IEnumerable<TItem> set2)
	{
		HashSet<TItem> hashSet = new HashSet<TItem>(set1);
		HashSet<TItem> other = new HashSet<TItem>(set2);
		return hashSet.SetEquals(other);
	}

	public static bool AllSetsIdentical<TItem>(this IEnumerable<IEnumerable<TItem>> sets)
	{
		HashSet<TItem> hashSet = null;
		foreach (IEnumerable<TItem> set in sets)
		{
			if (hashSet == null)
			{
				HashSet<TItem> hashSet2 = new HashSet<TItem>();
				foreach (TItem item in set)
				{
					hashSet2.Add(item);
				}
				hashSet = hashSet2;
				continue;
			}
			if (!IsIdenticalSet(hashSet, set))
			{
				return false;
			}
		}
		return true;
	}

	public static TItem? Mode<TItem>(this IEnumerable<TItem> items)
	{
		TItem[] array = items.ToArray();
		if (array.Length == 0)
		{
			return default(TItem);
		}
		return array.GroupBy((TItem item) => item).MaxBy((IGrouping<TItem, TItem> g) => g.Count()).FirstOrDefault();
	}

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
			yield return indices.Select((int a) => itemsArr[a]).ToArray();
			indices[lastIndex]++;
			for (int i = lastIndex; i > 0; i--)
			{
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
		double num = 0.0;
		foreach (T item in items)
		{
			double num3 = weightSelector(item);
			num += selector(item) * num3;
		}
		return num;
	}

	public static double WeightedAverage<T>(this IEnumerable<T> items, Func<T, double> selector, Func<T, double> weightSelector)
	{
		double num = 0.0;
		double num2 = 0.0;
		foreach (T item in items)
		{
			double num3 = weightSelector(item);
			num2 += num3;
			num += selector(item) * num3;
		}
		if (!(num2 > 0.0))
		{
			return 0.0;
		}
		return num / num2;
	}

	public static double WeightedStdDev<T>(this IEnumerable<T> items, Func<T, double> selector, Func<T, double> weightSelector)
	{
		T[] collection = items.ToArray();
		double avg = collection.WeightedAverage(selector, weightSelector);
		return Math.Sqrt(collection.WeightedAverage((T i) => Math.Pow(selector(i) - avg, 2.0), weightSelector));
	}

	public static double StdDev<T>(this IEnumerable<T> items, Func<T, double> selector)
	{
		return items.WeightedStdDev(selector, (T _) => 1.0);
	}

	public static double AverageOrDefault<T>(this IEnumerable<T> items, Func<T, double> selector, double defaultValue = 0.0)
	{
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
