namespace Prilarel.Python.ScriptsCompiler;

/// <summary>
/// Outcome of a build step; the message says what failed (or, on success, what was made).
/// </summary>
public sealed record BuildResult(bool IsSuccess, string? Message)
{
    public static BuildResult Success(string? message = null) => new(true, message);

    public static BuildResult Failure(string message) => new(false, message);
}
