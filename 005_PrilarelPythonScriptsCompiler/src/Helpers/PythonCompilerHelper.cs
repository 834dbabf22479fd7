namespace Prilarel.Python.ScriptsCompiler.Helpers;

public static class PythonCompilerHelper
{
    /// <summary>
    /// The dotted module path of a script, importable once <paramref name="solutionDirectory"/> is
    /// on sys.path, e.g. "/pkg/indicators/sma.py" under "/pkg" gives "indicators.sma".
    /// </summary>
    public static string GetPythonScriptImportPath(string pythonScriptFilePath, string? solutionDirectory)
    {
        var relativePath = string.IsNullOrEmpty(solutionDirectory)
            ? Path.GetFileName(pythonScriptFilePath)
            : Path.GetRelativePath(solutionDirectory, pythonScriptFilePath);

        var modulePath = Path.ChangeExtension(relativePath, null);

        return modulePath
            .Replace(Path.DirectorySeparatorChar, '.')
            .Replace(Path.AltDirectorySeparatorChar, '.');
    }
}
