/*
 * Extension helpers for dictionaries, sequences, synchronized collections and ordered
 * dictionaries. Each method stands alone, with no shared state or required call order.
 */
using ReentrantAsyncLock;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Prilarel.Model.Shared;

public static class CollectionExtensions
{
	public static TValue GetValueOrDefault<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> defaultValueFactory)
	{
		ArgumentNullException.ThrowIfNull(dictionary, nameof(dictionary));

		// The factory runs only on a miss, and its result is returned but not stored.
		return dictionary.TryGetValue(key, out TValue? value) ? value : defaultValueFactory();
	}

	public static TValue GetOrAdd<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, TValue defaultValue)
	{
		// This adds a default(TValue) slot when the key is missing and returns a reference to it,
		// so assigning through value updates the dictionary with a single hash lookup.
		ref TValue value = ref CollectionsMarshal.GetValueRefOrAddDefault(dict, key, out bool exists);

		if (!exists)
		{
			value = defaultValue;
		}

		return value!;
	}

	public static TValue GetOrAdd<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, Func<TValue> defaultValueFactory)
	{
		ref TValue value = ref CollectionsMarshal.GetValueRefOrAddDefault(dict, key, out bool exists);

		if (!exists)
		{
			// If the factory throws, the key stays in the dictionary with default(TValue).
			value = defaultValueFactory();
		}

		return value!;
	}

	public static T MostCommon<T>(this IEnumerable<T> source)
	{
		// Ties go to the group seen first, so [a, b, b, a] gives a; an empty source makes MaxBy
		// return null and .Key throw.
		return source
			.GroupBy(x => x)
			.MaxBy(g => g.Count())!.Key;
	}

	public static T? MostCommonOrDefault<T>(this IEnumerable<T> source, T? defaultValue)
	{
		IGrouping<T, T>? result = source
			.GroupBy(x => x)
			.MaxBy(g => g.Count());

		// An empty source gives a null grouping, so defaultValue is returned.
		return result == null ? defaultValue : result.Key;
	}

	public static TItem[] ToSynchronizedArray<TItem>(this SynchronizedCollection<TItem> synchronizedCollection)
	{
		ArgumentNullException.ThrowIfNull(synchronizedCollection, nameof(synchronizedCollection));

		// Holding SyncRoot during the copy keeps writers that lock the same root from changing it
		// mid-copy.
		lock (synchronizedCollection.SyncRoot)
		{
			return synchronizedCollection.ToArray();
		}
	}

	public static List<TItem> ToSynchronizedList<TItem>(this SynchronizedCollection<TItem> synchronizedCollection)
	{
		ArgumentNullException.ThrowIfNull(synchronizedCollection, nameof(synchronizedCollection));

		lock (synchronizedCollection.SyncRoot)
		{
			return synchronizedCollection.ToList();
		}
	}

	public static int IndexWhereOrDefault<TItem>(this IEnumerable<TItem> items, Func<TItem, bool> predicate, int defaultIndex = -1)
	{
		ArgumentNullException.ThrowIfNull(items, nameof(items));
		ArgumentNullException.ThrowIfNull(predicate, nameof(predicate));

		int index = 0;

		foreach (TItem item in items)
		{
			if (predicate(item))
			{
				// The index is zero-based over enumeration order, so [3, 5, 7] with x > 4 returns
				// 1.
				return index;
			}

			index++;
		}

		return defaultIndex;
	}

	/// <summary>
	/// The ! only silences nullability warnings and changes nothing at runtime.
	/// </summary>
	public static IEnumerable<TItem> WhereNotNull<TItem>(this IEnumerable<TItem?> items) => items.Where(item => item != null)!;

	public static TKey GetKeyAt<TKey, TValue>(this OrderedDictionary<TKey, TValue> orderedDictionary, int index)
	{
		ArgumentNullException.ThrowIfNull(orderedDictionary, nameof(orderedDictionary));

		(TKey key, _) = orderedDictionary.GetAt(index);
		return key;
	}

	public static TValue GetValueAt<TKey, TValue>(this OrderedDictionary<TKey, TValue> orderedDictionary, int index)
	{
		ArgumentNullException.ThrowIfNull(orderedDictionary, nameof(orderedDictionary));

		(_, TValue value) = orderedDictionary.GetAt(index);
		return value;
	}

	public static void ForEach<TItem>(this IEnumerable<TItem> items, Action<TItem> action)
	{
		foreach (TItem item in items)
		{
			action(item);
		}
	}

	/// <summary>
	/// This overload accepts value-returning delegates and discards each result.
	/// </summary>
	public static void ForEach<TItem, TIgnoredResult>(this IEnumerable<TItem> items, Func<TItem, TIgnoredResult> action)
	{
		foreach (TItem item in items)
		{
			action(item);
		}
	}
}
