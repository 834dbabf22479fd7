/*
 * Holds one reentrant async lock per instance; awaiting Lock yields an IAsyncDisposable that
 * releases it.
 */
using ReentrantAsyncLock;

namespace Prilarel.Model.Shared;

public class AsyncLock
{
	private readonly ReentrantAsyncLock.ReentrantAsyncLock _lock = new();
	public AsyncLockResult<IAsyncDisposable> Lock(CancellationToken ct = default) => _lock.LockAsync(ct);
}
