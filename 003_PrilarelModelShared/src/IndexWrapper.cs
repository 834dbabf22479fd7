/*
 * Gives indexer syntax over a pair of delegates: reading obj[key] calls the getter, and assigning
 * to it calls the setter with the key and value.
 */
namespace Prilarel.Model.Shared;

public class IndexWrapper<TKey, TValue> : IReadOnlyIndexWrapper<TKey, TValue>
{
	private readonly Func<TKey, TValue> _getter;
	private readonly Action<TKey, TValue> _setter;

	public IndexWrapper(Func<TKey, TValue> getter, Action<TKey, TValue> setter)
	{
		_getter = getter;
		_setter = setter;
	}
	
	public TValue this[TKey key]
	{
		get => _getter(key);
		set => _setter(key, value);
	}
}
