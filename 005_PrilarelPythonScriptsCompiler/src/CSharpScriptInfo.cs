/*
 * Describes one C# script to generate: its class name, base type, subnamespace, metadata and
 * output directory, with FullPath combining that directory and "Name.cs".
 */
namespace Prilarel.Python.ScriptsCompiler;

internal sealed class CSharpScriptInfo
{
    public required string Name { get; init; }

    public required string BaseTypeName { get; init; }

    public required string Subnamespace { get; init; }

    public required string DirectoryPath { get; init; }

    public required ScriptMetadata Metadata { get; init; }

    private string FileName => $"{Name}.cs";

    public string FullPath => Path.Combine(DirectoryPath, FileName);
}
