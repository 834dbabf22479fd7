namespace Prilarel.Python.ScriptsCompiler.Details;

/// <summary>
/// Details of a Python script class (its __script_details__). Mapped from ScriptDetailsDto.
/// </summary>
public class ScriptDetails
{
}

/// <summary>
/// Mapped from IndicatorDetailsDto.
/// </summary>
public sealed class IndicatorDetails : ScriptDetails
{
    public string DisplayName { get; set; } = string.Empty;
}

/// <summary>
/// Mapped from DrawingDetailsDto.
/// </summary>
public sealed class DrawingDetails : ScriptDetails
{
    public int PointsCount { get; set; }
}
