namespace Prilarel.Scripts.Api.Enums;

/// <summary>
/// The type of an order.
/// </summary>
public enum OrderType
{
    /// <summary>
    /// A market order, executed at the current market price.
    /// </summary>
    Market,    

    /// <summary>
    /// A limit order, executed at a specified price or better.
    /// </summary>
    Limit,    

    /// <summary>
    /// A stop order, becomes a market order when the stop price is reached.
    /// </summary>
    Stop,    

    /// <summary>
    /// A stop limit order, becomes a limit order when the stop price is reached.
    /// </summary>
    StopLimit 
}
