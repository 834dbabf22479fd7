/*
 * Waits on a semaphore and returns a Releaser holding a callback that calls Release, so callers
 * free the slot with using. A cancelled wait throws before any Releaser exists.
 */
using System.Threading;
using Prilarel.Core;

namespace Prilarel.Model.Shared;

public static class SemaphoreSlimExtensions
{
	public static async Task<Releaser> LockAsync(this SemaphoreSlim semaphoreSlim, CancellationToken ct = default)
	{
		await semaphoreSlim.WaitAsync(ct);
		return semaphoreSlim.GetDisposer();
	}

	public static Releaser Lock(this SemaphoreSlim semaphoreSlim, CancellationToken ct = default)
	{
		semaphoreSlim.Wait(ct);
		return semaphoreSlim.GetDisposer();
	}

	public static Releaser GetDisposer(this SemaphoreSlim semaphoreSlim) => new(() => semaphoreSlim.Release());
}
