namespace Prilarel.Scripts.Api.Interfaces.Orders;

/// <summary>
/// Interface for accessing and managing positions.
/// </summary>
public interface IPositions : IEnumerable<IPosition>
{
    /// <summary>
    /// Gets the position at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index of the position.</param>
    /// <returns>The position at the specified index.</returns>
    IPosition this[int index] { get; }
    
    /// <summary>
    /// Gets the number of positions in the collection.
    /// </summary>
    int Count { get; }
    
    /// <summary>
    /// Occurs when a new position is opened.
    /// </summary>
    event Action<IPosition> Opened;
    
    /// <summary>
    /// Occurs when an existing position is modified.
    /// </summary>
    event Action<IPosition> Modified;
    
    /// <summary>
    /// Occurs when a position is closed.
    /// </summary>
    event Action<IPosition> Closed;
}
