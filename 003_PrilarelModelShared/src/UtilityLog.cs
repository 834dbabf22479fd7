/*
 * Routes log lines through Serilog's global logger after a shared set of rate limiters has
 * filtered them, and passes captured exceptions to subscribers. InitializeLogging should run
 * first: it points Serilog at a file and makes each limiter's suppressed-count notice log at
 * Information. WriteMessage builds a "class | method | message | (data)" line, and
 * CaptureException builds one from the exception. Either line is dropped unless every limiter
 * accepts it. Captured exceptions raised while nobody is subscribed are queued and replayed to the
 * next handler added. CloseAndFlush lets the limiters report before Serilog closes.
 */
namespace Prilarel.Model.Shared;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Serilog;

public static class UtilityLog
{
  public delegate void CapturedExceptionEventHandler(CapturedExceptionEventArgs args);

  /// <summary>
  /// The new handler is combined first and then replays the queued args under the queue lock, so
  /// only this handler sees the backlog. Handlers added earlier do not see it again, and the queue
  /// is emptied once the replay finishes.
  /// </summary>
  public static event CapturedExceptionEventHandler OnCapturedException
  {
    add
    {
      _onCapturedException += value;

      lock (_capturedExceptionsQueue)
      {
        foreach (var args in _capturedExceptionsQueue)
          value(args);

        _capturedExceptionsQueue.Clear();
      }
    }
    // Removing a handler leaves the queue alone; args queued later wait for the next add.
    remove => _onCapturedException -= value;
  }

  private static event CapturedExceptionEventHandler _onCapturedException;

  /// <summary>
  /// The limiters are reset before Log.CloseAndFlush, so anything they log at this point still
  /// reaches the open logger.
  /// </summary>
  public static void CloseAndFlush()
  {
    foreach (var limiter in _rateLimiters)
      limiter.TryTriggerResetAndLog();

    Log.CloseAndFlush();
  }

  /// <summary>
  /// Null or empty data gives "". Otherwise each item's ToString is joined with ", " inside
  /// parentheses, and null items print as "null". For example, {5, null, "x"} gives "(5, null, x)".
  /// </summary>
  private static string DataToString(params object[] data)
  {
    if (data == null) return "";
    if (data.Length == 0) return "";

    var builder = new StringBuilder();
    builder.Append('(');

    for (var index = 0; index < data.Length; index++)
    {
      if (index > 0) builder.Append(", ");

      if (data[index] != null)
        builder.Append(data[index]);
      else
        builder.Append("null");
    }

    builder.Append(')');
    return builder.ToString();
  }

  public static void InitializeLogging(string logFilePath)
  {
    // The Information minimum means Debug calls pass the limiters but Serilog still discards them.
    // With a 60-second flush interval, recent entries may stay buffered until the next flush or
    // CloseAndFlush.
    Log.Logger = new LoggerConfiguration()
      .MinimumLevel.Information()
      .WriteTo.File(logFilePath,
        outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
        flushToDiskInterval: TimeSpan.FromSeconds(60))
      .CreateLogger();

    _rateLimiters.ForEach(limiter => limiter.OnPrintSuppressedMessageCount += message => GetMethod(LogLevel.Info)(message));
  }
  /// <summary>
  /// wrapper for old api
  /// </summary>
  [Obsolete("Use WriteMessage instead.")]
  public static void WriteDebug(string className, string methodName, string message, params object[] data) =>
    WriteMessage(LogLevel.Debug, className, message, data, methodName);

  /// <summary>
  /// wrapper for old api
  /// </summary>
  [Obsolete("Use WriteMessage instead.")]
  public static void WriteError(string className, string methodName, string message, params object[] data) =>
    WriteMessage(LogLevel.Error, className, message, data, methodName);

  /// <summary>
  /// wrapper for old api
  /// </summary>
  [Obsolete("Use WriteMessage instead.")]
  public static void WriteFatal(string className, string methodName, string message, params object[] data) =>
    WriteMessage(LogLevel.Fatal, className, message, data, methodName);

  /// <summary>
  /// wrapper for old api
  /// </summary>
  [Obsolete("Use WriteMessage instead.")]
  public static void WriteInfo(string className, string methodName, string message, params object[] data) =>
    WriteMessage(LogLevel.Info, className, message, data, methodName);

  /// <summary>
  /// wrapper for old api
  /// </summary>
  [Obsolete("Use WriteMessage instead.")]
  public static void WriteWarning(string className, string methodName, string message, params object[] data) =>
    WriteMessage(LogLevel.Warning, className, message, data, methodName);
  /// <summary>
  /// When methodName is omitted, the compiler fills in the caller's member name. Called from a
  /// method Poll, WriteMessage(LogLevel.Warning, "Feed", "late", new object[] { 3 }) logs "Feed |
  /// Poll | late | (3)".
  /// </summary>
  public static void WriteMessage(LogLevel logLevel, string className, string message, object[] data = null, [CallerMemberName] string methodName = "")
  {
    var logMessage = $"{className} | {methodName} | {message} | {DataToString(data)}";

    // All stops at the first limiter that rejects the line, so later limiters never see it. An
    // unrecognized level throws from GetMethod only after every limiter has accepted the line.
    if (_rateLimiters.All(limiter => limiter.ValidateMessage(logMessage)))
      GetMethod(logLevel)(logMessage);
  }

  /// <summary>
  /// A null exception throws when its Message is read. Subscribers are notified, or the args
  /// queued, before the level is checked, so an unknown level throws only after that step.
  /// </summary>
  public static void CaptureException(LogLevel logLevel, Exception exception, string message)
  {
    var logMessage = $"{message} | {exception.Message} | {exception.StackTrace}";

    if (!_rateLimiters.All(limiter => limiter.ValidateMessage(logMessage)))
      return;

    var args = new CapturedExceptionEventArgs(exception, message);

    // With no subscriber the args wait in the queue until the first handler is added. The check
    // and the enqueue share the lock the add accessor replays under, so no args are left behind.
    CapturedExceptionEventHandler handler;
    lock (_capturedExceptionsQueue)
    {
      handler = _onCapturedException;
      if (handler == null)
        _capturedExceptionsQueue.Add(args);
    }
    // The handler runs outside the lock, so a slow handler does not block other captures or
    // subscriptions.
    handler?.Invoke(args);

    Action<Exception, string> logMethod;

    switch (logLevel)
    {
      case LogLevel.Info: logMethod = Log.Information; break;
      case LogLevel.Debug: logMethod = Log.Debug; break;
      case LogLevel.Warning: logMethod = Log.Warning; break;
      case LogLevel.Error: logMethod = Log.Error; break;
      case LogLevel.Fatal: logMethod = Log.Fatal; break;
      default: throw new ArgumentOutOfRangeException(nameof(logLevel), logLevel, "Log level unrecognized!");
    }

    // The (Exception, string) overload lets the {Exception} token in the file template print the
    // exception details.
    logMethod(exception, message);
  }
  private static Action<string> GetMethod(LogLevel logLevel)
  {
    switch (logLevel)
    {
      case LogLevel.Info: return Log.Information;
      case LogLevel.Debug: return Log.Debug;
      case LogLevel.Warning: return Log.Warning;
      case LogLevel.Error: return Log.Error;
      case LogLevel.Fatal: return Log.Fatal;
      default: throw new ArgumentOutOfRangeException(nameof(logLevel), logLevel, "Log level unrecognized!");
    }
  }

  /// <summary>
  /// This list is also the lock object shared by the add accessor and CaptureException.
  /// </summary>
  private static readonly List<CapturedExceptionEventArgs> _capturedExceptionsQueue = new List<CapturedExceptionEventArgs>();

  /// <summary>
  /// The list is built once, when the type initializes, and every logging path uses it.
  /// </summary>
  private static readonly List<LoggingRateLimiter> _rateLimiters = LoggingRateLimiter.GetGlobalSuppressionLimiters();
}
