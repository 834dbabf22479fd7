namespace Prilarel.Scripts.Api.Interfaces;

/// <summary>
/// A script as the platform sees it.
/// </summary>
public interface IScript
{
    /// <summary>
    /// The short name of the script.
    /// </summary>
    string ShortName { get; }

    /// <summary>
    /// The parameters of the script.
    /// </summary>
    Parameters Parameters { get; }
}
