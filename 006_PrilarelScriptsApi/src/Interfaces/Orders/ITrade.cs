namespace Prilarel.Scripts.Api.Interfaces.Orders;

/// <summary>
/// Interface for trade information within a position.
/// </summary>
public interface ITrade : IPositionBase
{
    /// <summary>
    /// The order that opened this trade.
    /// </summary>
    IOrder EntryOrder { get; }
    
    /// <summary>
    /// The order that closed this trade, if it has been closed.
    /// </summary>
    IOrder? ExitOrder { get; }
}
