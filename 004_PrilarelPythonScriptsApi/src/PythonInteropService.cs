/*
 * Lets Python-side code build a .NET wrapper for a script class and run an optional
 * post-initialisation hook. CreateWrapperInstance checks that the script file exists and walks up
 * from its folder to the nearest directory holding package.config.toml. It then reads that
 * package's config, looks up an assembly keyed by the config text, and instantiates the type whose
 * simple name matches className, passing the Python script to its constructor. If assembly
 * metadata is not initialised, it returns null instead of throwing.
 */
using Python.Runtime;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Prilarel.Model.Shared;

namespace Prilarel.Python.Scripts.Api;

/// <summary>
/// This class is used by the Python interop layer and must not be removed or modified.
/// </summary>
[Obsolete("Used by Python – do not remove or modify.")]
public class PythonInteropService
{
    /// <summary>
    /// This method is called from the Python interop layer.
    /// </summary>
    public static object? CreateWrapperInstance(
        string moduleFilePath,
        string className,
        dynamic? script = default)
    {
        if (!UtilityPythonAPI.IsAssembliesMetadataInitialized)
            return default;

        if (!File.Exists(moduleFilePath))
        {
            throw new Exception($"Python script not found: {moduleFilePath}");
        }

        string? directory = new FileInfo(moduleFilePath).Directory?.FullName;
        string packageDirectory = FindPackageDirectory(directory);
        if (string.IsNullOrEmpty(packageDirectory))
        {
            throw new Exception($"Package config file not found: {moduleFilePath}");
        }

        var config = UtilityPythonScriptPackage.ConfigFromPackage(packageDirectory);
        if (config is null || !UtilityPythonAPI.TryGetAssembly(config.ToString(), out Assembly assembly))
        {
            throw new Exception($"Wrong package config file format: {packageDirectory}");
        }

        // Matching is on Name only, so namespaces are ignored and the first of several same-named
        // types wins.
        var type = assembly.GetTypes().FirstOrDefault(x => x.Name.Equals(className))
            ?? throw new Exception($"Python script class not found: {className}");
        return Activator.CreateInstance(type, script);
    }

    /// <summary>
    /// Searches upward recursively: for a file in /a/b/c it checks /a/b/c, then /a/b, then /a, and
    /// returns the first directory that contains the config file. It returns null at the root or
    /// when a directory is missing.
    /// </summary>
    private static string FindPackageDirectory(string directoryPath)
    {
        if (string.IsNullOrEmpty(directoryPath))
            return null;

        var dir = new DirectoryInfo(directoryPath);
        if (!dir.Exists)
            return null;

        string candidate = Path.Combine(dir.FullName, "package.config.toml");
        return File.Exists(candidate) 
            ? Path.GetDirectoryName(candidate) 
            : (dir.Parent != null ? FindPackageDirectory(dir.Parent.FullName) : null);
    }

    /// <summary>
    /// This method is called from the Python interop layer.
    /// </summary>
    public static void TryInvokePostInit(dynamic target)
    {
        if (target == null)
            return;
        Type type = (Type)target.GetType();
        // Non-public instance methods are included, so a protected or private PostInit also runs,
        // and a type without one is silently skipped.
        MethodInfo postInitMethod = type.GetMethod("PostInit", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        if (postInitMethod != null)
        {
            postInitMethod.Invoke(target, null);
        }
    }
}
