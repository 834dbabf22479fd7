/*
 * Pairs a caught exception with an accompanying message; both are set once in the constructor and
 * are read-only afterwards.
 */
using System;

namespace Prilarel.Model.Shared;

public class CapturedExceptionEventArgs
{
    public CapturedExceptionEventArgs(Exception exception, string message)
    {
        Exception = exception;
        Message = message;
    }

    public Exception Exception { get; }

    public string Message { get; }
}
