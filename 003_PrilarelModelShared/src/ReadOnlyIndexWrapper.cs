/*
 * Gives read-only indexer syntax over a getter delegate; obj[key] just calls it.
 */
namespace Prilarel.Model.Shared;

public class ReadOnlyIndexWrapper<TKey, TValue> : IReadOnlyIndexWrapper<TKey, TValue>
{
	private readonly Func<TKey, TValue> _getter;

	public ReadOnlyIndexWrapper(Func<TKey, TValue> getter) => _getter = getter;

	public TValue this[TKey key] => _getter(key);
}
