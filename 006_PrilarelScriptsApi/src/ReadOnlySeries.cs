using System.Collections;
using Prilarel.Core;
using Prilarel.Scripts.Api.Interfaces;

namespace Prilarel.Scripts.Api
{
    /// <summary>
    /// Wraps an <see cref="IReadOnlyList{TItem}"/> as an <see cref="ISeries{TItem}"/>.
    /// </summary>
    [GeneratorIgnore]
    internal sealed class ReadOnlySeries<TItem>(IReadOnlyList<TItem> items) : ISeries<TItem>
    {
        /// <summary>
        /// Gets the number of elements in the collection.
        /// </summary>
        public int Count => items.Count;

        /// <summary>
        /// Gets the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to get.</param>
        public TItem this[int index] => items[index];

        /// <summary>
        /// Returns an enumerator that iterates through the items.
        /// </summary>
        public IEnumerator<TItem> GetEnumerator() => items.GetEnumerator();

        /// <summary>
        /// Returns an enumerator that iterates through the items.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
