namespace Prilarel.Scripts.Api.Enums;

/// <summary>
/// The possible test run types. The run type can further specialize the script execution.
/// </summary>
public enum RunType
{
    /// <summary>
    /// The backtest run type.
    /// </summary>
    Backtest,

    /// <summary>
    /// The optimization run type.
    /// </summary>
    Optimization,

    /// <summary>
    /// The live run type.
    /// </summary>
    Live
}
