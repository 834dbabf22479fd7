/*
 * Lazy projection of an ISeries that stores nothing: each indexer read fetches the source item and
 * runs the selector, so the count and values follow the source as it changes.
 */
using System.Linq;
using Prilarel.Core;
using Prilarel.Scripts.Api.Interfaces;

namespace Prilarel.Scripts.Api
{
    [GeneratorIgnore]
    internal sealed class SeriesTransform<TSource, TDestination> : ISeries<TDestination>
    {
        private readonly ISeries<TSource> _series;
        private readonly Func<int, TSource, TDestination> _selector;

        public SeriesTransform(ISeries<TSource> series, Func<TSource, TDestination> selector)
        {
            _series = series;
            // The one-argument selector is adapted to the indexed form by ignoring the index, so
            // both constructors share one read path.
            _selector = (index, source) => selector(source);
        }

        public SeriesTransform(ISeries<TSource> series, Func<int, TSource, TDestination> selector)
        {
            _series = series;
            _selector = selector;
        }

        public int Count => _series.Count;

        /// <summary>
        /// The selector runs again on every read; an out-of-range index behaves as the source
        /// indexer does, so a Series source yields its default value there.
        /// </summary>
        public TDestination this[int index] => _selector(index, _series[index]);

        public IEnumerator<TDestination> GetEnumerator()
        {
            // Count is read when enumeration starts, so items the source gains during enumeration
            // are not visited.
            foreach (var index in Enumerable.Range(0, Count))
            {
                yield return this[index];
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
