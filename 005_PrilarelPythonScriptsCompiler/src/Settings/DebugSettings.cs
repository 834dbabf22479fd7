namespace Prilarel.Python.ScriptsCompiler.Settings;

/// <summary>
/// Debugging of the generated scripts: when enabled, the wrappers start the Python debugger
/// listener on <paramref name="DebugPort"/>.
/// </summary>
public sealed record DebugSettings(bool DebugModeEnabled, int DebugPort);
