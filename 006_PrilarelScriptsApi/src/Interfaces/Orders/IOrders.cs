namespace Prilarel.Scripts.Api.Interfaces.Orders;

/// <summary>
/// Interface for accessing and managing orders.
/// </summary>
public interface IOrders : IEnumerable<IOrder>
{
    /// <summary>
    /// Gets the order at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index of the order.</param>
    /// <returns>The order at the specified index.</returns>
    IOrder this[int index] { get; }
    
    /// <summary>
    /// Gets the number of orders in the collection.
    /// </summary>
    int Count { get; }
    
    /// <summary>
    /// Occurs when a new order is created.
    /// </summary>
    event Action<IOrder> Created;
    
    /// <summary>
    /// Occurs when an existing order is modified.
    /// </summary>
    event Action<IOrder> Modified;
    
    /// <summary>
    /// Occurs when an order is cancelled.
    /// </summary>
    event Action<IOrder> Cancelled;
    
    /// <summary>
    /// Occurs when an order is filled.
    /// </summary>
    event Action<IOrder> Filled;
}
