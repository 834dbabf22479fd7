using Prilarel.Scripts.Api.Enums;

namespace Prilarel.Scripts.Api.Interfaces.Orders;

/// <summary>
/// Interface for position information and operations.
/// </summary>
public interface IPositionBase
{
    /// <summary>
    /// The status of the position (open/close).
    /// </summary>
    PositionStatus Status { get; }
    
    /// <summary>
    /// The entry price of the position.
    /// </summary>
    double EntryPrice { get; }
    
    /// <summary>
    /// The exit price of the position.
    /// </summary>
    double ExitPrice { get; }
    
    /// <summary>
    /// The current quantity of the position.
    /// </summary>
    double Quantity { get; }
    
    /// <summary>
    /// The total commission paid for the position.
    /// </summary>
    double Commission { get; }
    
    /// <summary>
    /// The direction of the position (long/short).
    /// </summary>
    OrderDirection Direction { get; }
    
    /// <summary>
    /// The unrealized profit or loss of the position.
    /// </summary>
    double UnrealizedProfitLoss { get; }
    
    /// <summary>
    /// The realized profit or loss of the position.
    /// </summary>
    double RealizedProfitLoss { get; }

    /// <summary>
    /// The current price of the position.
    /// </summary>
    double CurrentPrice { get; }

    /// <summary>
    /// Public to read, but only this assembly can set it.
    /// </summary>
    ISymbol Symbol { get; internal set; }
}
