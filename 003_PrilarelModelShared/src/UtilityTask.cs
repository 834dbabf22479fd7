namespace Prilarel.Model.Shared;

using System.Threading;
using System.Threading.Tasks;
using System;

public static class UtilityTask
{
  /// <summary>
  /// Simulates sending a task off to the OS to be run later without blocking the current execution flow
  ///
  /// By default, log exceptions caught by this method
  /// </summary>
  public static async void RunInBackground(Func<Task> taskFactory, Action<Exception> exceptionHandler = null)
  {
    // The default handler logs only the exception message, without the stack trace.
    exceptionHandler ??= exception => UtilityLog.WriteMessage(LogLevel.Error, nameof(UtilityTask), exception.Message);

    try
    {
      // Without a synchronization context the factory starts on the calling thread up to its first
      // await. Otherwise it goes to the thread pool so it never runs on the UI thread. Exceptions
      // end in the catch below in either case.
      if (SynchronizationContext.Current == null)
        await taskFactory();
      else
        await Task.Run(taskFactory).ConfigureAwait(false);
    }
    catch (Exception exception)
    {
      exceptionHandler(exception);
    }
  }
}
