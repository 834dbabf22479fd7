using System.Diagnostics.CodeAnalysis;
using Prilarel.Core;
using Prilarel.Scripts.Api.Interfaces;

namespace Prilarel.Scripts.Api
{
    /// <summary>
    /// Utility extensions for working with collections.
    /// </summary>
    [SuppressMessage("Libraries", "CA1002:Do not expose generic lists", Justification = "CollectionExtensions")]
    public static class CollectionExtensions
    {
        /// <summary>
        /// Uses an <see cref="IReadOnlyList{TItem}"/> as wrapped <see cref="ISeries{TMessage}">series</see>.
        /// </summary>
        public static ISeries<TItem> AsSeries<TItem>(this IReadOnlyList<TItem> items)
        {
            // Wraps without copying, so later changes to the list are visible through the series.
            return new ReadOnlySeries<TItem>(items);
        }

        /// <summary>
        /// Projects each item of a series, giving a series. The selector runs on every read.
        /// </summary>
        public static ISeries<TResult> Select<TSource, TResult>(this ISeries<TSource> source, Func<TSource, TResult> selector)
        {
            return new SeriesTransform<TSource, TResult>(source, selector);
        }

        /// <summary>
        /// Uses binary search to find a specific item in a collection.
        /// </summary>
        public static int BinarySearch<TItem>(this IReadOnlyList<TItem> items, TItem item)
        {
            // Requires items sorted ascending by Comparer<TItem>.Default; otherwise the result has
            // no meaning. With duplicates, any matching index may be returned.
            int lo = 0, hi = items.Count - 1;
            while (lo <= hi)
            {
                // Avoids the overflow that (lo + hi) / 2 could hit on very large lists.
                int i = lo + ((hi - lo) >> 1);
                int order = Comparer<TItem>.Default.Compare(item, items[i]);

                if (order == 0)
                {
                    return i;
                }

                if (order > 0)
                {
                    lo = i + 1;
                }
                else
                {
                    hi = i - 1;
                }
            }

            // When not found, returns the complement of the insertion point, which is always
            // negative. Example: [1, 3, 5] searching 4 returns -3, and ~(-3) is 2. An empty list
            // returns -1.
            return ~lo;
        }
    }
}
