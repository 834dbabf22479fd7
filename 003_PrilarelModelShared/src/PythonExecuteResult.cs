namespace Prilarel.Model.Shared;

/// <summary>
/// This struct represents the result of execute python functions.
/// </summary>
/// <param name="Result">If the result is equal to zero, it means no error, otherwise the result is the error code.</param>
/// <param name="ErrorMessage">Contains the error message raised by the python runtime.</param>
public record struct PythonExecuteResult(int Result, string ErrorMessage);
