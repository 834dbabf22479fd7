/*
 * Imports a Python script as a module through Python.NET and turns each class defined in it that
 * carries one recognised marker attribute into a CSharpScriptInfo. TryGetScriptInfos runs the lazy
 * GetScriptInfos enumeration to completion. GetPythonScript puts the project directory on sys.path
 * and imports the script by its dotted path. ReadScriptMetadata has the class's details and
 * descriptor attributes render themselves as JSON through their to_json methods, which is
 * deserialized, migrated and mapped into ScriptMetadata. A class with two markers aborts the whole
 * inspection with PythonCompileException.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text.Json;
using Mapster;
using Python.Runtime;
using Prilarel.Python.Scripts.Api;
using Prilarel.Python.Scripts.Api.Metadata.ScriptDetails;
using Prilarel.Python.ScriptsCompiler.Details;
using Prilarel.Python.ScriptsCompiler.Exceptions;
using static Prilarel.Python.ScriptsCompiler.Helpers.PythonCompilerHelper;

namespace Prilarel.Python.ScriptsCompiler;

internal static class ScriptInfoInspector
{
    /// <summary>
    /// Gives each marker attribute the subnamespace and base type name stored on the result; both
    /// bar types and tms land in the "BarTypes" subnamespace.
    /// </summary>
    private static readonly Dictionary<string, (string Subnamespace, string BaseTypeName)> _decoratorsMap = new()
    {
        ["__is_indicator__"] = ("Indicators", "PythonIndicatorBase"),
        ["__is_drawing__"] = ("Drawings", "PythonDrawingBase"),
        ["__is_strategy__"] = ("Strategies", "PythonStrategyBase"),
        ["__is_bar_type__"] = ("BarTypes", "PythonBarTypeBase"),
        ["__is_tms__"] = ("BarTypes", "PythonTmsBase")
    };

    /// <summary>
    /// Markers checked on each class, in this order; every entry here is also a key of
    /// _decoratorsMap.
    /// </summary>
    private static readonly string[] _targetAttributes =
    [
        "__is_indicator__",
        "__is_drawing__",
        "__is_strategy__",
        "__is_bar_type__",
        "__is_tms__"
    ];

    /// <summary>
    /// Snake-case lower naming lets Python-style keys bind to the DTO properties, and out-of-order
    /// metadata lets type discriminator properties appear anywhere within an object.
    /// </summary>
    private static readonly JsonSerializerOptions _jsonSerializerOptions = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
        AllowOutOfOrderMetadataProperties = true
    };

    internal static bool TryGetScriptInfos(string pythonScriptFilePath, string projectFilePath, [NotNullWhen(true)] out IList<CSharpScriptInfo>? cSharpScriptInfos)
    {
        cSharpScriptInfos = null;
        // ToList drives the iterator to its end here, so the GIL taken inside GetScriptInfos is
        // released before returning and any PythonCompileException is thrown from this call.
        var scriptInfos = GetScriptInfos(pythonScriptFilePath, projectFilePath).ToList();

        if (scriptInfos.Count == 0)
        {
            return false;
        }

        cSharpScriptInfos = scriptInfos;

        return true;
    }

    private static IEnumerable<CSharpScriptInfo> GetScriptInfos(string pythonScriptFilePath, string projectFilePath)
    {
        var directoryPath = Path.GetDirectoryName(pythonScriptFilePath)!;

        // Held for the whole enumeration, because the iterator keeps making Python calls between
        // yields; it is released when enumeration finishes or the enumerator is disposed.
        using var _ = Py.GIL();

        var (inspect, builtins, scriptModule) = GetPythonScript(pythonScriptFilePath, projectFilePath);

        // dir also lists names the script imported; the next two checks skip non-classes and
        // classes whose __module__ differs, so only classes defined in this script are inspected.
        foreach (var attributeName in builtins.dir(scriptModule))
        {
            var name = attributeName.ToString();
            dynamic tbScriptClass = scriptModule.GetAttr(name);

            if (!inspect.isclass(tbScriptClass).As<bool>())
            {
                continue;
            }

            if (tbScriptClass.__module__.ToString() != scriptModule.__name__.ToString())
            {
                continue;
            }

            bool ScriptClassHasAttr(string decoratorAttr) => tbScriptClass.HasAttr(decoratorAttr);

            var foundTargetAttributes = _targetAttributes
                .Where(ScriptClassHasAttr)
                .ToList();

            // A class marked, for example, with both __is_indicator__ and __is_strategy__ stops
            // the entire inspection, not just this class.
            if (foundTargetAttributes.Count > 1)
            {
                throw new PythonCompileException($"Multiple target decorators found before line for class {name}", pythonScriptFilePath);
            }

            var decoratorAttr = foundTargetAttributes.FirstOrDefault();

            // Classes carrying no marker are not scripts and are skipped.
            if (decoratorAttr is null || !_decoratorsMap.TryGetValue(decoratorAttr, out var mapping))
            {
                continue;
            }

            dynamic metadata = ReadScriptMetadata(tbScriptClass);

            yield return new()
            {
                Name = name,
                Subnamespace = mapping.Subnamespace,
                DirectoryPath = directoryPath,
                BaseTypeName = mapping.BaseTypeName,
                Metadata = metadata
            };
        }
    }

    private static (dynamic Inspect, dynamic Builtins, dynamic ScriptModule) GetPythonScript(string pythonScriptFilePath, string projectFilePath)
    {
        var projectDirectory = Path.GetDirectoryName(projectFilePath);

        var importPath = GetPythonScriptImportPath(pythonScriptFilePath, projectDirectory);

        // Py.GIL nests, so taking it again while the caller holds it is allowed, and disposing
        // this one at return leaves the caller's hold in place.
        using var _ = Py.GIL();

        dynamic sys = Py.Import("sys");
        // The project directory goes on sys.path so the dotted import path computed from it
        // resolves; each call appends it again.
        sys.path.append(projectDirectory);

        dynamic inspect = Py.Import("inspect");
        dynamic builtins = Py.Import("builtins");
        // A module already present in sys.modules comes back from that cache instead of being
        // executed again.
        dynamic module = Py.Import(importPath);

        return (inspect, builtins, module);
    }

    /// <summary>
    /// Collects the optional script details plus one descriptor per class attribute whose type
    /// descends from TbDescriptorBase; a null class yields empty metadata.
    /// </summary>
    private static ScriptMetadata? ReadScriptMetadata(dynamic tbScriptClass)
    {
        var scriptMetadata = new ScriptMetadata();

        if (tbScriptClass == null)
        {
            return scriptMetadata;
        }

        const string metadataAttr = "__script_details__";

        if (tbScriptClass.HasAttr(metadataAttr))
        {
            var scriptDetailsJson = (string) tbScriptClass.__script_details__.to_json().ToString();
            scriptMetadata.ScriptDetails = GetScriptDetails(scriptDetailsJson);
        }

        // A class __dict__ holds only attributes defined on that class itself, so descriptors
        // declared on base classes are not collected.
        foreach (var attr in tbScriptClass.__dict__.keys())
        {
            var attrObj = tbScriptClass.__dict__[attr];

            if (!IsSubclassOfDescriptorBase(attrObj))
            {
                continue;
            }

            var descriptorJson = (string) attrObj.to_json().ToString();

            var scriptDescriptor = GetScriptDescriptor(descriptorJson);
            scriptMetadata.ScriptDescriptors.Add(scriptDescriptor);
        }

        return scriptMetadata;
    }

    private static ScriptDescriptor GetScriptDescriptor(string json)
    {
        var descriptorDto = JsonSerializer.Deserialize<ScriptDescriptorDto>(json, _jsonSerializerOptions);

        // Deserialize returns null when the JSON is the literal null, which is turned into an
        // exception instead of a null descriptor.
        if (descriptorDto is null)
        {
            throw new NotSupportedException(nameof(ScriptDescriptorDto));
        }

        // Mapster copies the migrated DTO into a new ScriptDescriptor.
        return descriptorDto.JsonMigrate(long.MaxValue).Adapt<ScriptDescriptorDto, ScriptDescriptor>();
    }

    private static ScriptDetails GetScriptDetails(string json)
    {
        var metaDto = JsonSerializer.Deserialize<ScriptDetailsDto>(json, _jsonSerializerOptions);

        if (metaDto is null)
        {
            throw new NotSupportedException(nameof(ScriptDetailsDto));
        }

        return metaDto.JsonMigrate(long.MaxValue).Adapt<ScriptDetailsDto, ScriptDetails>();
    }

    /// <summary>
    /// Walks the __mro__ of the object's type, which is the type followed by its bases in
    /// resolution order, and compares class names only, so any class named TbDescriptorBase counts
    /// whatever module defines it.
    /// </summary>
    private static bool IsSubclassOfDescriptorBase(PyObject obj)
    {
        using var objectClass = obj.GetAttr("__class__");
        using var mro = objectClass.GetAttr("__mro__");
        using var baseTypes = new PyTuple(mro);

        foreach (PyObject type in baseTypes)
        {
            using var name = type.GetAttr("__name__");

            if (name.ToString(CultureInfo.InvariantCulture) == "TbDescriptorBase")
            {
                return true;
            }
        }

        return false;
    }
}
