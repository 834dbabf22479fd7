/*
 * Wraps a TaskCompletionSource, generic or not, so that it faults with a TimeoutException once a
 * movable deadline passes. The base class keeps the inner source as an object and reaches its task
 * through GenericTask, and each subclass casts the object back to its own source type.
 * Construction records the creating stack trace, sets the deadline and starts a polling loop.
 * Faults raised through TrySetException also carry that creation trace.
 */
using System.Diagnostics;
using Exception = System.Exception;

namespace Prilarel.Model.Shared;

public class AutoTimeoutTaskCompletionSource<TValue> : BaseAutoTimeoutTaskCompletionSource
{
	public Task<TValue> Task => TCS.Task;
	protected override Task GenericTask => Task;
	private TaskCompletionSource<TValue> TCS => (TaskCompletionSource<TValue>)_tcs;

	[StackTraceHidden]
	public AutoTimeoutTaskCompletionSource(TimeSpan timeoutDelay, TaskCreationOptions taskCreationOptions) :
		base(timeoutDelay, new TaskCompletionSource<TValue>(taskCreationOptions))
	{ }

	[StackTraceHidden]
	public AutoTimeoutTaskCompletionSource(TimeSpan timeoutDelay) :
		base(timeoutDelay, new TaskCompletionSource<TValue>(TaskCreationOptions.None))
	{ }

	[StackTraceHidden]
	protected override bool TrySetExceptionImpl(Exception exception) => TCS.TrySetException(exception);

	public bool TrySetResult(TValue result) => TCS.TrySetResult(result);

	public override bool TrySetCancelled(CancellationToken ct = default) => TCS.TrySetCanceled(ct);
}

public class AutoTimeoutTaskCompletionSource : BaseAutoTimeoutTaskCompletionSource
{
	public Task Task => TCS.Task;
	protected override Task GenericTask => Task;
	private TaskCompletionSource TCS => (TaskCompletionSource)_tcs;

	[StackTraceHidden]
	public AutoTimeoutTaskCompletionSource(TimeSpan timeoutDelay, TaskCreationOptions taskCreationOptions) :
		base(timeoutDelay, new TaskCompletionSource(taskCreationOptions))
	{ }

	[StackTraceHidden]
	public AutoTimeoutTaskCompletionSource(TimeSpan timeoutDelay) : base(timeoutDelay, new TaskCompletionSource(TaskCreationOptions.None))
	{ }

	[StackTraceHidden]
	protected override bool TrySetExceptionImpl(Exception exception) => TCS.TrySetException(exception);

	public bool TrySetResult() => TCS.TrySetResult();

	public override bool TrySetCancelled(CancellationToken ct = default) => TCS.TrySetCanceled(ct);
}

public abstract class BaseAutoTimeoutTaskCompletionSource
{
	private readonly StackTrace _initializedStackTrace;
	protected readonly object _tcs;

	public DateTime Timeout { get; private set; }

	protected abstract Task GenericTask { get; }


	[StackTraceHidden]
	protected BaseAutoTimeoutTaskCompletionSource(TimeSpan timeoutDelay, object tcs)
	{
		// Captured with file and line details where available, and reused by TrySetException and
		// by the timeout fault.
		_initializedStackTrace = new StackTrace(0, true);
		_tcs = tcs;
		ResetTimeout(timeoutDelay);
		// ReSharper disable once MethodSupportsCancellation
		Task.Run(TryTimeout);
	}

	[StackTraceHidden]
	public bool TrySetException(Exception exception)
	{
		// An exception that was never thrown has no trace, so the current trace is passed to
		// SetStackTrace before the marker line and the creation trace are added.
		if (exception.StackTrace == null)
			exception.SetStackTrace(new StackTrace(0, true).ToString());
		
		exception = exception
		  .AppendLineToStackTrace("--- INITIALIZATION OF TASK COMPLETION SOURCE ---")
		  .AppendLineToStackTrace(_initializedStackTrace.ToString());
		
		return TrySetExceptionImpl(exception);
	}

	[StackTraceHidden]
	protected abstract bool TrySetExceptionImpl(Exception exception);

	[StackTraceHidden]
	protected async Task TryTimeout()
	{
		while (true)
		{
			// Polls every 250 ms, so the fault lands at the first poll at or after the deadline: a
			// 1 s delay faults at about 1 to 1.25 s. Each poll rereads Timeout, so a ResetTimeout
			// call before then extends the wait.
			await Task.Delay(250);
			if (GenericTask.IsCompleted)
			{
				break;
			}

			if (DateTime.UtcNow < Timeout)
				continue;

			var exception = new TimeoutException().SetStackTrace(_initializedStackTrace.ToString());
			// Calls the impl directly, so the timeout fault carries only the creation trace,
			// without the marker line.
			TrySetExceptionImpl(exception);

			break;
		}
	}

	public void ResetTimeout(TimeSpan timeoutDelay)
	{
		Timeout = DateTime.UtcNow + timeoutDelay;
	}

	public abstract bool TrySetCancelled(CancellationToken ct = default);
}
