/*
 * Read-only indexer contract, contravariant in the key and covariant in the value.
 */
namespace Prilarel.Model.Shared;

public interface IReadOnlyIndexWrapper<in TKey, out TValue>
{
    TValue this[TKey key] { get; }
}
