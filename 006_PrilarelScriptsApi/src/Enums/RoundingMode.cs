namespace Prilarel.Scripts.Api.Enums;

/// <summary>
/// Specifies how to handle rounding when normalizing volume values.
/// </summary>
public enum RoundingMode
{
    /// <summary>
    /// Round to the nearest valid multiple (no adjustment).
    /// </summary>
    ToNearest,

    /// <summary>
    /// Round up to the next valid multiple.
    /// </summary>
    Up,

    /// <summary>
    /// Round down to the previous valid multiple.
    /// </summary>
    Down
}
