namespace Prilarel.Python.ScriptsCompiler.Exceptions;

/// <summary>
/// A Python script package that cannot be compiled; names the script file when one is at fault.
/// </summary>
public class PythonCompileException : Exception
{
    public PythonCompileException(string message)
        : base(message)
    {
    }

    public PythonCompileException(string message, string pythonScriptFilePath)
        : base(message)
    {
        PythonScriptFilePath = pythonScriptFilePath;
    }

    public string? PythonScriptFilePath { get; }
}
