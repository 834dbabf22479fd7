// Stand-in for the ReentrantAsyncLock package, which is not served here: only the members
// Prilarel.Model.Shared calls, with the re-entrant locking handed on to NeoSmart.AsyncLock.
using System.Runtime.CompilerServices;

namespace ReentrantAsyncLock;

/// <summary>
/// An async lock that the flow holding it may take again.
/// </summary>
public sealed class ReentrantAsyncLock
{
	private readonly NeoSmart.AsyncLock.AsyncLock _lock = new();

	public AsyncLockResult<IAsyncDisposable> LockAsync(CancellationToken cancellationToken = default)
		=> new(_lock.LockAsync(cancellationToken).ContinueWith(
			task => (IAsyncDisposable)new Releaser(task.Result),
			cancellationToken, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default));

	private sealed class Releaser(IDisposable inner) : IAsyncDisposable
	{
		public ValueTask DisposeAsync()
		{
			inner.Dispose();
			return ValueTask.CompletedTask;
		}
	}
}

/// <summary>
/// The awaitable result of <see cref="ReentrantAsyncLock.LockAsync"/>; awaiting it gives the releaser.
/// </summary>
public readonly struct AsyncLockResult<T>(Task<T> task)
{
	public TaskAwaiter<T> GetAwaiter() => task.GetAwaiter();
}
