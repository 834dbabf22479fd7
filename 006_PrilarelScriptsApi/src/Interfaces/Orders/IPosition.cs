namespace Prilarel.Scripts.Api.Interfaces.Orders;

/// <summary>
/// Interface for position information and operations.
/// </summary>
public interface IPosition : IPositionBase
{
    /// <summary>
    /// The trades within this position.
    /// </summary>
    IEnumerable<ITrade> Trades { get; }
}
