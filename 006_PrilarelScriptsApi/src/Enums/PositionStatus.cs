namespace Prilarel.Scripts.Api.Enums;

/// <summary>
/// The status of a position.
/// </summary>
public enum PositionStatus
{
    /// <summary>
    /// The position is open.
    /// </summary>
    Open,
    
    /// <summary>
    /// The position is closed.
    /// </summary>
    Close
}
