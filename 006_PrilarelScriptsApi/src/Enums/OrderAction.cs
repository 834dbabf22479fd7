namespace Prilarel.Scripts.Api.Enums;

/// <summary>
/// The action to take with an order.
/// </summary>
public enum OrderAction
{
    /// <summary>
    /// A buy order action.
    /// </summary>
    Buy,
    
    /// <summary>
    /// A sell order action.
    /// </summary>
    Sell,
    
    /// <summary>
    /// A sell short (short sell) order action.
    /// </summary>
    SellShort,
    
    /// <summary>
    /// A buy to cover order action.
    /// </summary>
    BuyToCover
}
