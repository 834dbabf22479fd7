using Prilarel.Python.ScriptsCompiler.Details;

namespace Prilarel.Python.ScriptsCompiler;

/// <summary>
/// What the inspector read from one Python script class: its details and its descriptors.
/// </summary>
public sealed class ScriptMetadata
{
    /// <summary>
    /// Null when the class has no __script_details__.
    /// </summary>
    public ScriptDetails? ScriptDetails { get; set; }

    public List<ScriptDescriptor> ScriptDescriptors { get; } = [];
}
