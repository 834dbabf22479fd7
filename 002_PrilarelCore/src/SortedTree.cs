/*
 * A mutable sorted list that passes each call to an ImmutableSortedSet builder, which keeps items
 * ordered by the comparer and allows lookup by position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics.CodeAnalysis;

namespace Prilarel.Core;

[SuppressMessage("Usage", "CA1001:Types that own disposable fields should be disposable")]
[GeneratorIgnore]
public sealed class SortedTree<TItem> : IReadOnlyList<TItem>
{
	#region Fields

	private readonly ImmutableSortedSet<TItem>.Builder _set;

	/// <summary>
	/// A null comparer makes the builder use Comparer&lt;TItem&gt;.Default.
	/// </summary>
	public SortedTree(IComparer<TItem>? comparer = null) => _set = ImmutableSortedSet.CreateBuilder(comparer);

	#endregion

	#region Properties

	public int                    Count          => _set.Count;
	/// <summary>
	/// Indexes follow sort order, so this[0] is the smallest item.
	/// </summary>
	public TItem                  this[int index]   => _set[index];

	#endregion

	#region Methods

	/// <summary>
	/// Items the comparer treats as equal are kept once. Adding a duplicate leaves the set
	/// unchanged, and the builder's bool result is dropped.
	/// </summary>
	public void Add(TItem item) => _set.Add(item);

	public void Clear() => _set.Clear();

	public bool Contains(TItem item) => _set.Contains(item);

	public int IndexOf(TItem item) => _set.IndexOf(item);

	public bool Remove(TItem item) => _set.Remove(item);

	public IEnumerator<TItem> GetEnumerator() => _set.GetEnumerator();

	#endregion

	#region Template Implementation

	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

	#endregion
}
