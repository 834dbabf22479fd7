using System.Reflection;
using System.Diagnostics.CodeAnalysis;
using Python.Runtime;

namespace Prilarel.Model.Shared;

/// <summary>
/// This service is responsible to handle the script metadata dictionary.
/// The main goal is to host the script metadata into python __builtins__ in order to be accessed by the script re-dir hook and Instantiation scripts.
/// This also intents to avoid duplicated dictionaries or other similars structures.
/// </summary>
public class PythonScriptMetadataService : IDisposable
{
    /// <summary>
    /// The name of the metadata registry inside __builtins__.
    /// </summary>
    const string BuiltinVarName = "__script_metadata_registry__";

    /// <summary>
    /// The name of the builtins python module.
    /// </summary>
    const string BuiltinsName = "builtins";

    /// <summary>
    /// This indicates if the service is initialized.
    /// </summary>
    public bool IsInitialized { get; private set; }

    /// <summary>
    /// The builtins python object.
    /// </summary>
    private readonly PyObject _builtins;

    /// <summary>
    /// The script metadata dictionary.
    /// This indicates which assemblies will be used by instantiation hook or other operations.
    /// </summary>
    private readonly Dictionary<string, PythonScriptPackageMetadata> _metadata;

    /// <summary>
    /// Needs an initialized Python engine. It takes the GIL itself, so it can be called from a
    /// thread that does not hold it.
    /// </summary>
    public PythonScriptMetadataService()
    {
        using var _ = Py.GIL();
        
        _builtins = Py.Import(BuiltinsName);
        _metadata = new Dictionary<string, PythonScriptPackageMetadata>();
        // Publishes the empty registry at once, so the builtins attribute exists before any
        // package list arrives.
        UpdatePythonMetadata();
    }

    /// <summary>
    /// Replaces the whole set. Entries are keyed by PythonPackageConfig.ToString(), so of several
    /// packages with equal keys only the last one is kept. An empty list still marks the service
    /// initialized.
    /// </summary>
    public void UpdatePackages(List<PythonScriptPackageMetadata> pythonScriptPackages)
    {
        _metadata.Clear();
        IsInitialized = true;

        foreach (var pythonScriptPackage in pythonScriptPackages)
        {
            var packageKey = pythonScriptPackage.PythonPackageConfig.ToString();
            _metadata[packageKey] = pythonScriptPackage;
        }

        UpdatePythonMetadata();
    }

    /// <summary>
    /// Reads only the CLR dictionary, so no GIL is taken. The key must match the ToString() form
    /// used in UpdatePackages.
    /// </summary>
    public bool TryGetAssembly(string scriptPackageMetadataKey, [NotNullWhen(true)] out Assembly? assembly)
    {
        if (!_metadata.TryGetValue(scriptPackageMetadataKey, out var package))
        {
            assembly = null;
            return false;
        }
        
        assembly = package.Assembly;
        return true;
    }

    
    /// <summary>
    /// Update the pythonnet interop with the current state of the script metadata.
    /// </summary>
    private void UpdatePythonMetadata()
    {
        using var _ = Py.GIL();

        var pythonDict = _metadata.ToPython();
        _builtins.SetAttr(BuiltinVarName, pythonDict);
    }

    public void Dispose()
    {
        _metadata.Clear();
        _builtins.Dispose();
    }
}
