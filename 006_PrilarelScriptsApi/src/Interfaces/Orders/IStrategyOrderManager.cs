namespace Prilarel.Scripts.Api.Interfaces.Orders;

/// <summary>
/// Interface for strategy order management with additional strategy-specific operations.
/// </summary>
public interface IStrategyOrderManager : IOrderManager, IOrderAccessor
{
    /// <summary>
    /// Closes the current position and cancels all pending orders.
    /// </summary>
    /// <param name="comment">An optional comment to be added to new closing orders and the cancellation message sent to the exchange.</param>
    void Flatten(string comment = "");

    /// <summary>
    /// Cancels all pending orders.
    /// </summary>
    /// <param name="includeAttachedOrders">
    /// Indicates whether to cancel the attachment orders as well as the pending orders.
    /// Useful when you are cancelling attachment orders and do not want to cancel their respective orders.
    /// For example, attachment orders will always cancel if their respective orders are cancelled.
    /// </param>
    /// <param name="comment">An optional comment to be added to new closing orders and the cancellation message sent to the exchange.</param>
    void CancelPendingOrders(bool includeAttachedOrders, string comment = "");
}
