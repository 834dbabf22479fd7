// Stand-in for the trading platform: its script loader. Turns the path the user gives into the
// assembly that holds the scripts and finds the script types in it.
using System.Reflection;
using System.Runtime.Loader;
using Prilarel.Scripts.Api.Bases;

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

        return LoadAssembly(fullPath);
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
