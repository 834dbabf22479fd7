/*
 * Finds package.config.toml inside a package folder, reads it synchronously or asynchronously, and
 * maps it with Tomlyn to a PythonPackageConfig. Both public methods share the path check and the
 * parse step and return null when the file is absent or cannot be mapped; file read errors are not
 * caught.
 */
using Tomlyn;

namespace Prilarel.Model.Shared;

/// <summary>
/// This class provides utilities to work with python packages.
/// </summary>
public static class UtilityPythonScriptPackage
{
    /// <summary>
    /// The name of the package config file.
    /// </summary>
    public const string PackageConfigFileName = "package.config.toml";
    
    public static PythonPackageConfig? ConfigFromPackage(string packagePath)
    {
        if (!TryGetPackageConfigPath(packagePath, out var packageConfigPath))
        {
            return null;
        }
        
        var packageConfigText = File.ReadAllText(packageConfigPath);
        return ConfigFromText(packageConfigText);
    }

    public static async Task<PythonPackageConfig?> ConfigFromPackageAsync(string packagePath)
    {
        if (!TryGetPackageConfigPath(packagePath, out var packageConfigPath))
        {
            return null;
        }

        var packageConfigText = await File.ReadAllTextAsync(packageConfigPath);
        return ConfigFromText(packageConfigText);
    }

    /// <summary>
    /// The out path is set even when the file is absent, e.g. "pkgs/a" gives
    /// "pkgs/a/package.config.toml" with a slash separator.
    /// </summary>
    private static bool TryGetPackageConfigPath(string packagePath, out string packageConfigPath)
    {
        packageConfigPath = Path.Combine(packagePath, PackageConfigFileName);
        return File.Exists(packageConfigPath);
    }

    private static PythonPackageConfig? ConfigFromText(string packageConfigText)
    {
        // Parse diagnostics are discarded, so any TOML syntax error or model mismatch simply
        // returns null.
        if (!Toml.TryToModel(packageConfigText, out PythonPackageConfig? packageConfig, out _))
        {
            return null;
        }
        
        return packageConfig;
    }
}
