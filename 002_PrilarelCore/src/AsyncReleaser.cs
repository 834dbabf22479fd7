using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Prilarel.Core;
/// <summary>
/// Give a Func to this object that will be executed
///     when this object is disposed.
/// </summary>
/// <param name="disposeAction"></param>
[SuppressMessage("Usage","CA1001:Types that own disposable fields should be disposable")]
[GeneratorIgnore]
public class AsyncReleaser(Func<Task> disposeAction) : IAsyncDisposable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Func<Task>?             _disposeAction = disposeAction;

	public async ValueTask DisposeAsync()
	{
		// Finalization is suppressed before the action runs, so it stays suppressed even if the
		// action throws.
		GC.SuppressFinalize(this);
		// The action is taken out first, so it runs once however often DisposeAsync is called.
		await (Interlocked.Exchange(ref _disposeAction, null)?.Invoke() ?? Task.CompletedTask);
	}
}
