/*
 * Converts Python scripts into generated C# source files and packages a compiled script project as
 * a zip. The static constructor configures Mapster's global settings once per process, before any
 * instance exists. RegenerateCSharpScripts walks every .py file under the Python path, gets each
 * file's script descriptions from ScriptInfoInspector, rejects names repeated anywhere in the run,
 * and writes each rendered template to that script's path. CompileAsync builds the project into a
 * temporary directory, adds the project's files except the top-level bin and obj folders, and zips
 * the result as the script name plus ".zip" in the scripts path.
 */
using System.Diagnostics;
using System.IO.Compression;
using System.Reflection;
using Mapster;
using Prilarel.Python.ScriptsCompiler.Exceptions;
using Prilarel.Python.ScriptsCompiler.Settings;

namespace Prilarel.Python.ScriptsCompiler;

/// <summary>
/// Provides functionality to compile and generate C# scripts from Python source code.
/// </summary>
/// <remarks>The CSharpScriptCompiler class is responsible for transforming Python scripts into C# code, managing
/// project files, and producing a compiled zip archive of the generated scripts. It also handles type mapping
/// registration and validates script metadata to ensure correct compilation processes. Instances of this class are
/// intended for workflows that require automated Python-to-C# script conversion and compilation.</remarks>
public sealed class CSharpScriptCompiler
{
    static CSharpScriptCompiler()
    {
        RegisterTypeMappings();
    }

    private static void RegisterTypeMappings()
    {
        var mapsterSettings = TypeAdapterConfig.GlobalSettings;
        // With explicit mapping required, any type pair not registered by the assembly scan below
        // fails when mapped instead of being mapped by convention.
        mapsterSettings.RequireExplicitMapping = true;
        mapsterSettings.AllowImplicitSourceInheritance = false;
        mapsterSettings.AllowImplicitDestinationInheritance = false;

        var assembly = Assembly.GetExecutingAssembly();
        mapsterSettings.Scan(assembly);
        // Compiling right after the scan makes mapping configuration errors surface when the class
        // is first touched rather than at the first mapping call.
        mapsterSettings.Compile(true);
    }

    public CSharpScriptCompiler(
        string scriptsPath,
        string pythonScriptsPath,
        string projectFilePath,
        DebugSettings debugSettings,
        string originalProjectPath)
    {
        _scriptsPath = scriptsPath;
        _pythonScriptsPath = pythonScriptsPath;
        _projectFilePath = projectFilePath;
        _debugSettings = debugSettings;
        _originalProjectPath = originalProjectPath;
    }

    private string _scriptsPath;
    private string _pythonScriptsPath;
    private string _projectFilePath;

    private DebugSettings _debugSettings;
    private string _originalProjectPath;

    public void RegenerateCSharpScripts()
    {
        var pythonFilePaths = Directory.EnumerateFiles(
            _pythonScriptsPath, "*.py", SearchOption.AllDirectories);

        GenerateCSharpScripts(pythonFilePaths);
    }

    private void GenerateCSharpScripts(IEnumerable<string> pythonScriptFilePaths)
    {
        // The set spans all files in one run, so two files that both declare "Foo" make the second
        // one throw, after the first file's Foo.cs has already been written.
        var scriptNames = new HashSet<string>();

        foreach (var pythonScriptFilePath in pythonScriptFilePaths)
        {
            // Files that yield no script descriptions are skipped without error.
            if (!ScriptInfoInspector.TryGetScriptInfos(pythonScriptFilePath, _projectFilePath, out var scriptInfos))
            {
                continue;
            }

            foreach (var scriptInfo in scriptInfos)
            {
                if (!scriptNames.Add(scriptInfo.Name))
                {
                    throw new PythonCompileException($"Script class names must be unique. Duplicate name found: {scriptInfo.Name}.", pythonScriptFilePath);
                }

                var template = CSharpScriptTemplate.GetScriptTemplate(
                    pythonScriptFilePath,
                    _projectFilePath,
                    scriptInfo,
                    _debugSettings,
                    _originalProjectPath);

                string scriptContent = template.TransformText();
                // An existing file at the script's path is overwritten.
                File.WriteAllText(scriptInfo.FullPath, scriptContent);
            }
        }
    }

    public async Task CompileAsync(string scriptName)
    {
        // The build output and the copied sources both go into this fresh directory, which becomes
        // the zip's root.
        var temporaryDirectory = Directory.CreateTempSubdirectory();
        string temporaryDirectoryPath = temporaryDirectory.FullName;
        string? projectDirectoryPath = Path.GetDirectoryName(_projectFilePath);
        string outputZipFilePath = Path.Combine(_scriptsPath, scriptName + ".zip");

        try
        {
            if (!await TryCompileProject(_projectFilePath, temporaryDirectoryPath))
            {
                return;
            }

            // Sources are copied after the build, with overwrite on, so a project file with the
            // same relative path as a build output replaces it in the zip.
            CopySourceFiles(projectDirectoryPath!, temporaryDirectoryPath);

            // ZipFile.CreateFromDirectory throws if the target file already exists, so any earlier
            // zip is removed first.
            if (File.Exists(outputZipFilePath))
            {
                File.Delete(outputZipFilePath);
            }

            ZipFile.CreateFromDirectory(temporaryDirectory.FullName, outputZipFilePath);
        }
        catch (PythonCompileException)
        {
            Debugger.Break();
            throw;
        }
        catch (Exception)
        {
            Debugger.Break();
            throw;
        }
        finally
        {
            // Runs after success, early return or exception, deleting the temporary directory and
            // everything in it.
            temporaryDirectory.Delete(true);
        }
    }

    private static async Task<bool> TryCompileProject(string projectFilePath, string outputDirectoryPath)
    {
        var compileProjectResult = await ScriptProjectCompileHelper.TryBuildProjectAsync(projectFilePath, outputDirectoryPath);
        if (!compileProjectResult.IsSuccess)
        {
            // A failed build ends in this exception carrying the build message, so the method
            // otherwise returns true.
            throw new PythonCompileException($"Failed to compile. Please contact support. [Details: {compileProjectResult.Message}]");
        }

        return true;
    }

    private static void CopySourceFiles(string sourceDir, string targetDir)
    {
        Directory.CreateDirectory(targetDir);

        foreach (var file in Directory.EnumerateFiles(sourceDir, "*", SearchOption.AllDirectories))
        {
            string relativePath = Path.GetRelativePath(sourceDir, file);

            string destinationFilePath = Path.Combine(targetDir, relativePath);
            // Only what lies in the top-level bin and obj folders is excluded, not e.g. "binary.txt".
            if (!relativePath.StartsWith("bin" + Path.DirectorySeparatorChar)
                && !relativePath.StartsWith("obj" + Path.DirectorySeparatorChar))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(destinationFilePath)!);
                File.Copy(file, destinationFilePath, overwrite: true);
            }
        }
    }
}
