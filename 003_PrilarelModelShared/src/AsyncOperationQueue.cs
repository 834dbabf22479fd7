/*
 * Runs keyed async operations with at most maxConcurrency holding a slot, and merges callers whose
 * key already has an unfinished operation. Await stores one completion source per key, waits for a
 * semaphore slot, then hands the source to the operation delegate, which completes it itself or
 * through SetResult. The caller's result comes from that source, not from the delegate's task. The
 * dictionary object also serves as the lock for every check-and-change, including those in
 * ClearQueue, SetResult and ResetTimeout.
 */
using System.Threading;
using System.Collections.Concurrent;

namespace Prilarel.Model.Shared;

public class AsyncOperationQueue<TParam, TKey, TResult> : IAsyncOperationQueue
	where TKey : notnull
{
	private readonly TimeSpan _defaultTimeout;
	private readonly ConcurrentDictionary<TKey, AutoTimeoutTaskCompletionSource<TResult>> _taskCompletionSources;
	private readonly SemaphoreSlim _runningTaskSemaphoreSlim;
	private readonly Func<TParam, TKey> _keySelector;
	private readonly Func<TParam, AutoTimeoutTaskCompletionSource<TResult>, Task> _operation;

	public AsyncOperationQueue(TimeSpan defaultTimeout, int maxConcurrency, Func<TParam, TKey> keySelector, Func<TParam, AutoTimeoutTaskCompletionSource<TResult>, Task> operation)
	{
		_defaultTimeout = defaultTimeout;
		_keySelector = keySelector;
		_operation = operation;
		
		_taskCompletionSources = new ConcurrentDictionary<TKey, AutoTimeoutTaskCompletionSource<TResult>>();
		_runningTaskSemaphoreSlim = new SemaphoreSlim(maxConcurrency, maxConcurrency);
	}

	public async Task<TResult> Await(TParam param)
	{
		var key = _keySelector(param);
		bool taskWasRunning;
		AutoTimeoutTaskCompletionSource<TResult>? taskCompletionSource;

		lock (_taskCompletionSources)
		{
			// If two params share a key while the first is unfinished, the second caller skips the
			// operation and just awaits the first caller's task.
			taskWasRunning = _taskCompletionSources.TryGetValue(key, out taskCompletionSource) && !taskCompletionSource.Task.IsCompleted;
			if (!taskWasRunning)
			{
				// The long placeholder timeout keeps a source from timing out while it waits for a
				// slot; the default timeout replaces it once a slot is taken.
				taskCompletionSource = _taskCompletionSources[key] = new AutoTimeoutTaskCompletionSource<TResult>(TimeSpan.FromDays(356));
			}
		}

		if (taskWasRunning)
			return await taskCompletionSource!.Task;

		// Disposed only when the method ends, after the result arrives, so the slot stays taken
		// until the source completes, not merely until the delegate returns.
		using var _ = await _runningTaskSemaphoreSlim.LockAsync();
		try
		{
			taskCompletionSource!.ResetTimeout(_defaultTimeout);
			// One that ended while it waited for the semaphore (cleared, or given its result) is not started.
			if (!taskCompletionSource.Task.IsCompleted)
				await _operation(param, taskCompletionSource);
		}
		catch (Exception e)
		{
			taskCompletionSource!.TrySetException(e);
		}

		try
		{
			return await taskCompletionSource.Task;
		}
		finally
		{
			lock (_taskCompletionSources)
			{
				// Removes the entry only while it still maps to this source, so a newer source
				// that another caller added for the same key stays in place.
				_taskCompletionSources.TryRemove(new KeyValuePair<TKey, AutoTimeoutTaskCompletionSource<TResult>>(key, taskCompletionSource));
			}
		}
	}

	public void Queue(TParam param) => Await(param);

	/// <summary>
	/// Clears enqueued tasks without starting them.
	/// </summary>
	public void ClearQueue(CancellationToken ct = default)
	{
		lock (_taskCompletionSources)
		{
			foreach (var taskCompletionSource in _taskCompletionSources.Values)
			{
				taskCompletionSource.TrySetCancelled(ct);
			}

			_taskCompletionSources.Clear();
		}
	}

	public void SetResult(TKey key, TResult result)
	{
		lock (_taskCompletionSources)
		{
			if (_taskCompletionSources.TryGetValue(key, out var taskCompletionSource))
				taskCompletionSource.TrySetResult(result);
		}
	}

	public void ResetTimeout(TKey key, TimeSpan timeout)
	{
		lock (_taskCompletionSources)
		{
			if (_taskCompletionSources.TryGetValue(key, out var taskCompletionSource))
				taskCompletionSource.ResetTimeout(timeout);
		}
	}
}
