using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Prilarel.Core;
/// <summary>
/// Give an Action to this object that will be executed
///     when this object is disposed.
/// </summary>
/// <param name="disposeAction"></param>
[SuppressMessage("Usage","CA1001:Types that own disposable fields should be disposable")]
[GeneratorIgnore]
public class Releaser(Action disposeAction) : IDisposable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Action?             _disposeAction = disposeAction;

	public void Dispose()
	{
		// Suppressed before the action runs, so it holds even if the action throws.
		GC.SuppressFinalize(this);
		// The action is taken out first, so it runs once however often Dispose is called.
		Interlocked.Exchange(ref _disposeAction, null)?.Invoke();
	}
}
