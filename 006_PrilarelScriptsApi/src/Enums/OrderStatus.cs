namespace Prilarel.Scripts.Api.Enums;

/// <summary>
/// The possible statuses for an order.
/// </summary>
public enum OrderStatus
{
    /// <summary>
    /// The status of the order is unknown.
    /// </summary>
    Unknown,    

    /// <summary>
    /// The order is pending, it has been sent to the exchange.
    /// </summary>
    Pending,    

    /// <summary>
    /// The order has been filled.
    /// </summary>
    Executed,   

    /// <summary>
    /// The order has been cancelled.
    /// </summary>
    Cancelled   
}
