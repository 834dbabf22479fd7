// Stand-in for the trading platform: its script loader. Turns the path the user gives (a script
// assembly, or a Python script package zip made by the compiler) into the assembly that holds the
// scripts and finds the script types in it.
using System.IO.Compression;
using System.Reflection;
using System.Runtime.Loader;
using Prilarel.Model.Shared;
using Prilarel.Scripts.Api.Bases;
using Python.Runtime;

namespace Prilarel.Host;

internal static class ScriptAssemblies
{
    /// <summary>
    /// The one place that turns an input path into an assembly of scripts.
    /// </summary>
    public static Assembly Load(string path)
    {
        var fullPath = Path.GetFullPath(path);
        if (!File.Exists(fullPath))
            throw new HostException($"script assembly '{path}' not found");

        return fullPath.EndsWith(".zip", StringComparison.OrdinalIgnoreCase)
            ? LoadPackage(fullPath)
            : LoadAssembly(fullPath);
    }

    /// <summary>
    /// A package zip holds package.config.toml, the wrapper assembly and the Python sources at its
    /// root. Python is started with the package and tbapi on its path, and the package is
    /// registered, so scripts created in Python find their wrappers in its assembly.
    /// </summary>
    private static Assembly LoadPackage(string zipPath)
    {
        var folder = Directory.CreateTempSubdirectory("prilarel-package-").FullName;
        AppDomain.CurrentDomain.ProcessExit += (_, _) =>
        {
            try { Directory.Delete(folder, true); } catch (IOException) { }
        };

        try
        {
            ZipFile.ExtractToDirectory(zipPath, folder);
        }
        catch (InvalidDataException ex)
        {
            throw new HostException($"'{zipPath}' is not a zip: {ex.Message}");
        }

        var config = UtilityPythonScriptPackage.ConfigFromPackage(folder)
            ?? throw new HostException($"'{zipPath}' has no valid {UtilityPythonScriptPackage.PackageConfigFileName}");

        // The build names the assembly and the zip alike.
        var assemblies = Directory.GetFiles(folder, "*.dll");
        var assemblyPath = assemblies.Length == 1 ? assemblies[0] : Path.Combine(folder, Path.GetFileNameWithoutExtension(zipPath) + ".dll");
        if (!File.Exists(assemblyPath))
            throw new HostException($"'{zipPath}' holds no script assembly {Path.GetFileName(assemblyPath)}");

        StartPython(folder);
        var assembly = LoadAssembly(assemblyPath);
        UtilityPythonAPI.UpdateAssembliesMetadata([new PythonScriptPackageMetadata(config, assemblyPath, assembly)]);
        return assembly;
    }

    /// <summary>
    /// Starts the engine from the library PYTHONNET_PYDLL names, puts the package and the tbapi
    /// shipped beside the host first on the path, and enables creating scripts in Python.
    /// </summary>
    private static void StartPython(string packageFolder)
    {
        if (!PythonEngine.IsInitialized)
        {
            try
            {
                PythonEngine.Initialize();
            }
            catch (Exception ex)
            {
                throw new HostException($"Python could not be started; set PYTHONNET_PYDLL to the Python shared library (see README): {ex.Message}");
            }

            // The scripts take the GIL for each call.
            PythonEngine.BeginAllowThreads();
        }

        using (Py.GIL())
        {
            using var scope = Py.CreateScope();
            scope.Set("paths", new[] { packageFolder, Path.Combine(AppContext.BaseDirectory, "python") });
            scope.Exec("import os, sys\nsys.path[:0] = list(paths)\nos.environ['INSTANTIATION_ENABLED'] = '1'");
        }
    }

    private static Assembly LoadAssembly(string fullPath)
    {
        // Assemblies the scripts reference beside their own are looked up in its folder; the
        // Scripts API itself resolves to the host's copy, so both share one set of types.
        var folder = Path.GetDirectoryName(fullPath)!;
        AssemblyLoadContext.Default.Resolving += (context, name) =>
        {
            var candidate = Path.Combine(folder, name.Name + ".dll");
            return File.Exists(candidate) ? context.LoadFromAssemblyPath(candidate) : null;
        };

        try
        {
            return AssemblyLoadContext.Default.LoadFromAssemblyPath(fullPath);
        }
        catch (BadImageFormatException ex)
        {
            throw new HostException($"'{fullPath}' is not a .NET assembly: {ex.Message}");
        }
        catch (FileLoadException ex)
        {
            throw new HostException($"cannot load '{fullPath}': {ex.Message}");
        }
    }

    /// <summary>
    /// The script types the platform can create: concrete, with a public parameterless constructor.
    /// With a name given, only the type of that name or full name.
    /// </summary>
    public static IReadOnlyList<Type> FindScriptTypes(Assembly assembly, string? typeName)
    {
        Type[] types;
        try
        {
            types = assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException ex)
        {
            throw new HostException($"cannot read the types of '{assembly.Location}': {ex.LoaderExceptions.FirstOrDefault()?.Message}");
        }

        var scripts = types
            .Where(t => t.IsSubclassOf(typeof(Script)) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
            .Where(t => typeName == null || t.Name == typeName || t.FullName == typeName)
            .OrderBy(t => t.FullName, StringComparer.Ordinal)
            .ToList();

        if (scripts.Count == 0)
            throw new HostException(typeName == null
                ? $"no script types in '{assembly.Location}'"
                : $"no script type '{typeName}' in '{assembly.Location}'");

        return scripts;
    }
}
