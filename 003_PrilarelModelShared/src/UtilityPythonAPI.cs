using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using Python.Runtime;


namespace Prilarel.Model.Shared;

/// <summary>
/// This class provides utilities to work with the python API.
/// </summary>
public static class UtilityPythonAPI
{
    /// <summary>
    /// Layout: &lt;appData&gt;/Python Environment/python-env.zip is extracted into
    /// &lt;appData&gt;/Python Environment/python-env.
    /// </summary>
    public const string PythonEnvFolderName = "Python Environment";
    public const string PythonEnvZipName = "python-env.zip";
    public const string PythonEnvSubFolderName = "python-env";


    /// <summary>
    /// The script metadata indicates which assemblies should be loaded by the python runtime.
    /// The dictionary must be initialized when the metadata folder of the app is scanned.
    /// The scripts will not be loaded while the script metadata dictionary is not initialized.
    /// </summary>
    private static PythonScriptMetadataService? _metadataService;
    
    /// <summary>
    /// Thread state returned by BeginAllowThreads. FinalizePythonEngine hands it back to
    /// EndAllowThreads.
    /// </summary>
    private static IntPtr _pythonThreadState;

    public static bool IsAssembliesMetadataInitialized => _metadataService?.IsInitialized == true;

    /// <summary>
    /// Always deletes and re-extracts the environment, so changes made inside python-env do not
    /// survive a restart. The zip must already exist, or extraction throws.
    /// </summary>
    public static void InitializePythonEnvironment(string appDataPath)
    {
        var pythonEnvPath = Path.Combine(appDataPath, PythonEnvFolderName);
        var pythonEnvSubFolderPath = Path.Combine(pythonEnvPath, PythonEnvSubFolderName);
        var pythonEnvZipPath = Path.Combine(pythonEnvPath, PythonEnvZipName);

        if (Directory.Exists(pythonEnvSubFolderPath))
        {
            Directory.Delete(pythonEnvSubFolderPath, true);
        }
        
        Directory.CreateDirectory(pythonEnvSubFolderPath);
        ZipFile.ExtractToDirectory(pythonEnvZipPath, pythonEnvSubFolderPath);
    }

    public static void InitializePythonEngineWithCustomEnv(string appDataPath)
    {
        try
        {
            // Returns before extraction, so a second call never deletes the files of the running
            // interpreter.
            if (PythonEngine.IsInitialized)
                return;

            InitializePythonEnvironment(appDataPath);
        
            var pythonEnvPath = Path.Combine(appDataPath, PythonEnvFolderName);
            var pythonEnvSubFolderPath = Path.Combine(pythonEnvPath, PythonEnvSubFolderName);
            var pythonEnvLibPath = Path.Combine(pythonEnvSubFolderPath, "Lib");
            
            // The env folder goes first, so its python312.dll is found before any machine-wide
            // install. The rest is the machine PATH, so entries added only to this process's PATH
            // are dropped.
            var path = $"{pythonEnvSubFolderPath};{Environment.GetEnvironmentVariable("PATH", EnvironmentVariableTarget.Machine)}";
            Environment.SetEnvironmentVariable("PATH", path);
            Environment.SetEnvironmentVariable("PYTHONHOME", pythonEnvSubFolderPath);
            Environment.SetEnvironmentVariable("PYTHONPATH", pythonEnvLibPath);
            // The environment variables and the DLL name must all be set before
            // PythonEngine.Initialize, which reads them at startup.
            Runtime.PythonDLL = "python312.dll";
        
            PythonEngine.Initialize();
            
            using (Py.GIL())
            {
                // Set through os.environ so the running interpreter sees them. This needs the GIL,
                // which the initializing thread still holds at this point.
                PythonEngine.Exec("import os; os.environ['ENABLE_TB_DEBUGGER'] = '1'; os.environ['INSTANTIATION_ENABLED'] = '1'; os.environ['PYDEVD_DISABLE_FILE_VALIDATION'] = '1'");
            }
        
            // Releases the GIL from this thread so other threads can take it with Py.GIL(). The
            // metadata service takes the GIL itself, so it is created after this.
            _pythonThreadState = PythonEngine.BeginAllowThreads();
            _metadataService = new PythonScriptMetadataService();
        }
        catch (Exception e)
        {
            // Failures are only logged. The metadata service then stays null, so
            // UpdateAssembliesMetadata does nothing while no engine runs and TryGetAssembly returns false.
            UtilityLog.WriteMessage(LogLevel.Error, nameof(UtilityPythonAPI), e.Message, null, nameof(InitializePythonEngineWithCustomEnv));
        }
    }
    
    public static void InitializePythonEngineGlobal()
    {
        try
        {
            if (PythonEngine.IsInitialized)
                return;
            
            var pythonInstallPath = PythonInstallPath;

            // Without a PATH entry holding python312.dll, the engine silently stays uninitialized.
            if (pythonInstallPath == null)
                return;

            // only necessary if not using an embedded python
            var path = $"{pythonInstallPath};{Environment.GetEnvironmentVariable("PATH", EnvironmentVariableTarget.Machine)}";
            Environment.SetEnvironmentVariable("PATH", path);
            Environment.SetEnvironmentVariable("PYTHONHOME", pythonInstallPath);
            Environment.SetEnvironmentVariable("PYTHONPATH", Path.Combine(pythonInstallPath, "Lib"));
            Runtime.PythonDLL = "python312.dll";

            PythonEngine.Initialize();
            _pythonThreadState = PythonEngine.BeginAllowThreads();
            _metadataService = new PythonScriptMetadataService();
        }
        catch (Exception e)
        {
            UtilityLog.WriteMessage(LogLevel.Error, nameof(UtilityPythonAPI), e.Message, null, nameof(InitializePythonEngineGlobal));
        }
    }

    /// <summary>
    /// Disposes the script metadata service and then restores the thread state saved when the Python engine was initialized.
    /// </summary>
    public static void FinalizePythonEngine()
    {
        try
        {
            if (_metadataService is not null)
            {
                _metadataService.Dispose();
                _metadataService = null;
            }

            // please use shutdown if you are not running zero mq tasks in parallel because they are registered as callbacks to PythonEngine.OnShutdown.
            // shutdown will finalize python gc, but finalize will not doing this.
            if (PythonEngine.IsInitialized)
            {
                // Takes the GIL back on this thread. The interpreter keeps running, unlike in
                // ShutdownPythonEngine.
                PythonEngine.EndAllowThreads(_pythonThreadState);
            }    
        }
        catch (Exception e)
        {
            UtilityLog.WriteMessage(LogLevel.Error, nameof(UtilityPythonAPI), e.Message, null, nameof(FinalizePythonEngine));
        }
    }
    

    /// <summary>
    /// Disposes the script metadata service and then shuts down the Python interpreter.
    /// </summary>
    public static void ShutdownPythonEngine()
    {
        try
        {
            if (_metadataService is not null)
            {
                _metadataService.Dispose();
                _metadataService = null;
            }

            // please use shutdown if you are not running zero mq tasks in parallel because they are registered as callbacks to PythonEngine.OnShutdown.
            // shutdown will finalize python gc, but finalize will not doing this.
            if (PythonEngine.IsInitialized)
            {
                PythonEngine.Shutdown();
            }    
        }
        catch (Exception e)
        {
            UtilityLog.WriteMessage(LogLevel.Error, nameof(UtilityPythonAPI), e.Message, null, nameof(ShutdownPythonEngine));
        }
    }

    private static string? _pythonInstallPath;
    
    /// <summary>
    /// Returns the first PATH entry whose path contains "python" in any case and holds
    /// python312.dll. Only a found path is cached; a miss scans again on the next call.
    /// </summary>
    public static string? PythonInstallPath
    {
        get
        {
            if (_pythonInstallPath is not null)
                return _pythonInstallPath;
            
            foreach (var entry in Environment.GetEnvironmentVariables().Cast<DictionaryEntry>())
            {
                var environmentKey = (string) entry.Key;
                var environmentValue = (string) entry.Value!;
                
                // Compared in lower case because the variable can be named "Path" on Windows.
                if(environmentKey.ToLower() != "path")
                    continue;
                
                var environmentPaths = environmentValue.Split(';');

                foreach (var environmentPath in environmentPaths)
                {
                    if(!environmentPath.Contains("python", StringComparison.CurrentCultureIgnoreCase))
                        continue;

                    var pythonDllPath = Path.Combine(environmentPath, "python312.dll");
                    
                    if(!File.Exists(pythonDllPath))
                        continue;

                    _pythonInstallPath = environmentPath;
                    return _pythonInstallPath;
                }
            }

            return _pythonInstallPath;
        }
    }

    /// <summary>
    /// Refreshes the script metadata dictionary according to the informed scripts.
    /// </summary>
    /// <param name="pythonScriptPackages">The scripts that should be published to python runtime.</param>
    public static void UpdateAssembliesMetadata(List<PythonScriptPackageMetadata> pythonScriptPackages)
    {
        // An engine started elsewhere (PythonEngine.Initialize) has no service yet.
        if (_metadataService is null && PythonEngine.IsInitialized)
            _metadataService = new PythonScriptMetadataService();

        _metadataService?.UpdatePackages(pythonScriptPackages);
    }

    /// <summary>
    /// Assigned first so the out value is null when no service exists.
    /// </summary>
    public static bool TryGetAssembly(string scriptPackageMetadataKey, [NotNullWhen(true)] out Assembly? assembly)
    {
        assembly = null;
        return _metadataService != null
            && _metadataService.TryGetAssembly(scriptPackageMetadataKey, out assembly);
    }

    public static async Task<PythonExecuteResult> EmbedPythonPipCachePurge(string pythonExecutableFilePath)
        => await RunPythonExecutableAsync(pythonExecutableFilePath, "-m pip cache purge");

    public static async Task<PythonExecuteResult> EmbedPythonPipInstallRequirements(string pythonExecutableFilePath, string requirementsFilePath)
        => await RunPythonExecutableAsync(pythonExecutableFilePath, $"-m pip install -r \"{requirementsFilePath}\"");

    /// <summary>
    /// Double quotes are removed so the name cannot end the quoted argument. A null name becomes an
    /// empty quoted argument.
    /// </summary>
    public static async Task<PythonExecuteResult> EmbedPythonPipInstallPackage(string pythonExecutableFilePath, string packageName)
        => await RunPythonExecutableAsync(pythonExecutableFilePath, $"-m pip install \"{packageName?.Replace("\"", string.Empty)}\"");

    /// <summary>
    /// Both output pipes are read before waiting for exit; otherwise a child that fills a pipe
    /// would block and never exit. Standard output is read only to drain it. Standard error is
    /// returned only for a non-zero exit code.
    /// </summary>
    public static async Task<PythonExecuteResult> RunPythonExecutableAsync(string pythonExecutableFilePath, string arguments)
    {
        var psi = new ProcessStartInfo
        {
            FileName = pythonExecutableFilePath,
            Arguments = arguments,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            CreateNoWindow = true
        };

        using var proc = Process.Start(psi)!;

        var outputTask = proc.StandardOutput.ReadToEndAsync();
        var errorTask = proc.StandardError.ReadToEndAsync();

        await proc.WaitForExitAsync();
        await outputTask;
        
        var errorMessage = string.Empty;
                
        if (proc.ExitCode != 0)
        {
            errorMessage = await errorTask;
        }

        return new PythonExecuteResult(proc.ExitCode, errorMessage);
    }
}
