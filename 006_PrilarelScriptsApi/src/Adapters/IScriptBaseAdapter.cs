using Prilarel.Scripts.Api.Bases;
using Prilarel.Scripts.Api.Models;

namespace Prilarel.Scripts.Api.Adapters;

/// <summary>
/// Connects a script to its host.
/// </summary>
public interface IScriptBaseAdapter
{
    /// <summary>
    /// The script that this adapter serves.
    /// </summary>
    Script Script { get; }
    /// <summary>
    /// An internal interface member, so only this assembly can call it.
    /// </summary>
    internal void Initialize();

    /// <summary>
    /// Writes the specified string value with a line terminator to the output location associated with this object.
    /// </summary>
    /// <param name="text">The string value to write to the output location.</param>
    void OutputWriteLine(string text);
}
