using Python.Runtime;
using Spectre.Console;
using Prilarel.Model.Shared;
using Prilarel.Python.ScriptsCompiler.Exceptions;
using Prilarel.Python.ScriptsCompiler.Settings;

namespace Prilarel.Python.ScriptsCompiler;

/// <summary>
/// Builds a Python script package: copies it to a work folder, generates the C# wrapper classes of
/// its scripts there, compiles them and zips the assembly with the package's sources into the
/// package's bin folder. Disposing removes the work folder, except in dev mode.
/// </summary>
public sealed class PythonScriptBuilder : IDisposable
{
    /// <summary>
    /// Folder of the package that holds the zip; the copy to the work folder skips it.
    /// </summary>
    private const string OutputFolderName = "bin";

    /// <summary>
    /// The API assemblies the generated classes compile against, shipped beside the compiler.
    /// </summary>
    private static readonly string[] _apiAssemblyNames =
    [
        "Prilarel.Python.Scripts.Api",
        "Prilarel.Scripts.Api",
        "Prilarel.Model.Shared",
        "Prilarel.Core",
        "Prilarel.Core.Data",
        "Python.Runtime"
    ];

    private DirectoryInfo? _workDirectory;
    private bool _devModeEnabled;

    public async Task<BuildResult> Build(DirectoryInfo path, string name, bool devModeEnabled, DebugSettings debugSettings, StatusContext ctx)
    {
        _devModeEnabled = devModeEnabled;

        ctx.Status("Reading package config ...");
        var config = UtilityPythonScriptPackage.ConfigFromPackage(path.FullName);
        if (config is null)
        {
            return BuildResult.Failure($"No valid {UtilityPythonScriptPackage.PackageConfigFileName} in {path.FullName}. Run init to create one.");
        }

        var packageName = string.IsNullOrWhiteSpace(name) ? config.Name : name;

        try
        {
            ctx.Status("Copying package ...");
            _workDirectory = Directory.CreateTempSubdirectory("pyscripts-");
            if (devModeEnabled)
            {
                AnsiConsole.MarkupLine($"[grey]Work folder: {Markup.Escape(_workDirectory.FullName)}[/]");
            }

            CopyPackage(path.FullName, _workDirectory.FullName);
            var projectFilePath = Path.Combine(_workDirectory.FullName, packageName + ".csproj");
            await File.WriteAllTextAsync(projectFilePath, GetProjectFileContent(packageName, config.Version));

            ctx.Status("Starting Python ...");
            StartPython();

            ctx.Status("Generating C# scripts ...");
            var outputDirectoryPath = Path.Combine(path.FullName, OutputFolderName);
            Directory.CreateDirectory(outputDirectoryPath);
            var compiler = new CSharpScriptCompiler(outputDirectoryPath, _workDirectory.FullName, projectFilePath, debugSettings, path.FullName);
            compiler.RegenerateCSharpScripts();

            ctx.Status("Compiling ...");
            await compiler.CompileAsync(packageName);

            var zipFilePath = Path.Combine(outputDirectoryPath, packageName + ".zip");
            AnsiConsole.MarkupLine($"Package: {Markup.Escape(zipFilePath)}");
            return BuildResult.Success(zipFilePath);
        }
        catch (PythonCompileException e)
        {
            var message = e.PythonScriptFilePath is null
                ? e.Message
                : $"{e.Message} [File: {ToPackagePath(e.PythonScriptFilePath, path.FullName)}]";
            return BuildResult.Failure(message);
        }
        catch (PythonException e)
        {
            return BuildResult.Failure($"Python error: {e.Type.Name}: {e.Message}{GetScriptLocation(e, path.FullName)}");
        }
        catch (Exception e)
        {
            return BuildResult.Failure(e.Message);
        }
    }

    /// <summary>
    /// Starts the engine from the shared library PYTHONNET_PYDLL names, when it is not running, and
    /// puts the tbapi package shipped beside the compiler on the interpreter's path.
    /// </summary>
    internal static void StartPython()
    {
        if (!PythonEngine.IsInitialized)
        {
            try
            {
                PythonEngine.Initialize();
            }
            catch (Exception e)
            {
                throw new PythonCompileException($"Python could not be started. Set PYTHONNET_PYDLL to the Python shared library (see README). [Details: {e.Message}]");
            }

            // The generated scripts are inspected from other threads, which take the GIL themselves.
            PythonEngine.BeginAllowThreads();
        }

        using (Py.GIL())
        {
            dynamic sys = Py.Import("sys");
            var tbapiPath = Path.Combine(AppContext.BaseDirectory, "python");
            if (!(bool)sys.path.__contains__(tbapiPath))
            {
                sys.path.insert(0, tbapiPath);
            }
        }
    }

    private static string GetProjectFileContent(string packageName, string version)
    {
        var references = string.Join(Environment.NewLine, _apiAssemblyNames.Select(assemblyName => $"""
                <Reference Include="{assemblyName}">
                  <HintPath>{Path.Combine(AppContext.BaseDirectory, assemblyName + ".dll")}</HintPath>
                  <Private>false</Private>
                </Reference>
            """));

        return $"""
            <Project Sdk="Microsoft.NET.Sdk">
              <PropertyGroup>
                <TargetFramework>net10.0</TargetFramework>
                <AssemblyName>{packageName}</AssemblyName>
                <ImplicitUsings>enable</ImplicitUsings>
                <Nullable>annotations</Nullable>
              </PropertyGroup>
              <ItemGroup>
                <AssemblyMetadata Include="ScriptVersion" Value="{version}" />
              </ItemGroup>
              <ItemGroup>
            {references}
              </ItemGroup>
            </Project>
            """;
    }

    /// <summary>
    /// Copies the package, except its top-level bin and obj folders, as the zip step does.
    /// </summary>
    private static void CopyPackage(string packagePath, string workPath)
    {
        foreach (var file in Directory.EnumerateFiles(packagePath, "*", SearchOption.AllDirectories))
        {
            var relativePath = Path.GetRelativePath(packagePath, file);
            var topFolder = relativePath.Split(Path.DirectorySeparatorChar)[0];
            if (topFolder is OutputFolderName or "obj" && topFolder != relativePath)
            {
                continue;
            }

            var destinationFilePath = Path.Combine(workPath, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(destinationFilePath)!);
            File.Copy(file, destinationFilePath, overwrite: true);
        }
    }

    /// <summary>
    /// A script file in the work folder, named by its path in the user's package.
    /// </summary>
    private string ToPackagePath(string workFilePath, string packagePath)
        => _workDirectory is null
            ? workFilePath
            : Path.Combine(packagePath, Path.GetRelativePath(_workDirectory.FullName, workFilePath));

    /// <summary>
    /// The last line of a package script in the Python traceback, named by its path in the package.
    /// </summary>
    private string GetScriptLocation(PythonException exception, string packagePath)
    {
        var location = string.Empty;
        using (Py.GIL())
        {
            for (dynamic? traceback = exception.Traceback; traceback is not null && !traceback.IsNone(); traceback = traceback.tb_next)
            {
                string fileName = traceback.tb_frame.f_code.co_filename.ToString();
                if (_workDirectory is not null && fileName.StartsWith(_workDirectory.FullName))
                {
                    location = $" [File: {ToPackagePath(fileName, packagePath)}, line {traceback.tb_lineno}]";
                }
            }
        }

        return location;
    }

    public void Dispose()
    {
        if (_workDirectory is { Exists: true } && !_devModeEnabled)
        {
            _workDirectory.Delete(true);
        }
    }
}
