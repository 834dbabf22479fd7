using System.Threading;

namespace Prilarel.Model.Shared;

/// <summary>
/// Queue whose pending operations can be dropped in one call.
/// </summary>
public interface IAsyncOperationQueue
{
    /// <summary>
    /// Clears the operation queue.
    /// </summary>
    /// <param name="ct">Cancellation token.</param>
    void ClearQueue(CancellationToken ct = default);
}
