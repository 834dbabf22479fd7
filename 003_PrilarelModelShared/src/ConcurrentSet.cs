/*
 * A thread-safe set built on ConcurrentDictionary keys, where the bool values are always false and
 * unused. Add ignores duplicates silently while TryAdd reports them, and enumeration walks a
 * snapshot of the keys.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Prilarel.Model.Shared;

public class ConcurrentSet<TItem> : IReadOnlyCollection<TItem>
{
	private readonly ConcurrentDictionary<TItem, bool> _contents = new();

	public int Count => _contents.Count;

	public bool TryAdd(TItem item)
	{
		return _contents.TryAdd(item, false);
	}
	
	public void Add(TItem item)
	{
		_contents.TryAdd(item, false);
	}

	public bool TryRemove(TItem item) => _contents.TryRemove(item, out _);

	public bool Contains(TItem item) => _contents.ContainsKey(item);

	public void Clear() => _contents.Clear();

	public IEnumerator<TItem> GetEnumerator() => _contents.Keys.GetEnumerator();

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}
