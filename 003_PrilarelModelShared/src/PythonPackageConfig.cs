namespace Prilarel.Model.Shared;

/// <summary>
/// The contents of a package's package.config.toml (keys <c>name</c> and <c>version</c>).
/// A record, so its ToString() gives the same text for the same name and version: that text is
/// the key that pairs a package with its assembly.
/// </summary>
public record PythonPackageConfig
{
    public string Name { get; set; } = "";

    public string Version { get; set; } = "";
}
