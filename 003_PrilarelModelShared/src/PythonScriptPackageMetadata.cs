using System.Reflection;

namespace Prilarel.Model.Shared;

/// <summary>
/// This struct is used to associate the packages metadata with the respective assembly.
/// </summary>
/// <param name="PythonPackageConfig">The metadata of the package.</param>
/// <param name="AssemblyPath">The assembly path of the package.</param>
/// <param name="Assembly">The assembly loaded to memory.</param>
public record struct PythonScriptPackageMetadata(PythonPackageConfig PythonPackageConfig, string AssemblyPath, Assembly Assembly);
