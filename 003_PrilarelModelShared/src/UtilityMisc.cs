namespace Prilarel.Model.Shared;

using System;
using System.Linq;
using System.IO;

public static class UtilityMisc
{
  public const string OBSOLETE_PASS_THROUGH_MESSAGE = "This method is a simple wrapper and will be taken out. Replace with inner call logic as is reasonable";
  public const string OBSOLETE_OLD_API_MESSAGE = "Method, property, or type only corresponds to the old API.";

  /// <summary>
  /// Returns max data from an ordered dataset
  /// </summary>
  public static TValue Max<TValue>(TValue firstValue, TValue secondValue) where TValue : IComparable<TValue> => firstValue.CompareTo(secondValue) >= 0 ? firstValue : secondValue;

  /// <summary>
  /// Returns min data from an ordered dataset
  /// </summary>
  public static TValue Min<TValue>(TValue firstValue, TValue secondValue) where TValue : IComparable<TValue> => firstValue.CompareTo(secondValue) <= 0 ? firstValue : secondValue;

  /// <summary>
  /// On equal times the first argument is returned. Comparison ignores Kind, so the returned Kind
  /// depends on argument order.
  /// </summary>
  public static DateTime MaxTime(DateTime firstDateTime, DateTime secondDateTime) => firstDateTime >= secondDateTime ? firstDateTime : secondDateTime;

  public static DateTime MaxTime(params DateTime[] timeStamps)
  {
    // An empty array gets a clear ArgumentException here instead of the InvalidOperationException
    // from Enumerable.Max.
    if (timeStamps.Length == 0) throw new ArgumentException(@"Time array cannot be empty!", nameof(timeStamps));

    return timeStamps.Max();
  }

  public static TimeSpan MaxTime(params TimeSpan[] timeSpans)
  {
    if (timeSpans.Length == 0) throw new ArgumentException(@"Time array cannot be empty!", nameof(timeSpans));

    return timeSpans.Max();
  }

  /// <summary>
  /// On equal times the second argument is returned, the opposite of MaxTime.
  /// </summary>
  public static DateTime MinTime(DateTime firstDateTime, DateTime secondDateTime) => firstDateTime >= secondDateTime ? secondDateTime : firstDateTime;

  public static DateTime MinTime(params DateTime[] timeStamps)
  {
    if (timeStamps.Length == 0) throw new ArgumentException(@"Time array cannot be empty!", nameof(timeStamps));

    return timeStamps.Min();
  }

  public static TimeSpan MinTime(params TimeSpan[] timeSpans)
  {
    if (timeSpans.Length == 0) throw new ArgumentException(@"Time array cannot be empty!", nameof(timeSpans));

    return timeSpans.Min();
  }

  /// <summary>
  /// Asserts that the condition is true, throwing an exception if it is not.
  /// </summary>
  [System.Diagnostics.StackTraceHidden]
  public static void Assert(bool condition, string message = null)
  {
    if (condition)
      return;

    throw new Exception("Assertion failed" + (message == null ? "" : ": " + message));
  }

  /// <summary>
  /// Returns current time, in milliseconds since epoch (Jan 1 1970, 00:00:00)
  /// </summary>
  public static long CurrentTimeMS() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
  
  /// <summary>
  /// Performs a SAFE file writing operation, by first writing out to a temporary location
  /// </summary>
  public static void DoSafeFileWriteOperation(string path, Action<string> operation)
  {
    // A bare file name has no folder part and is written to the working folder.
    var folder = Path.GetDirectoryName(path);
    if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
    
    // GetTempFileName creates an empty file, so the operation must overwrite that path rather than
    // create it.
    var tempPath = Path.GetTempFileName();
    
    try
    {
      operation(tempPath);
      // The overwrite flag replaces an existing target. The target is only touched once the
      // operation has finished without throwing.
      File.Move(tempPath, path, true);
    }
    finally
    {
      // After a successful move the temp path no longer exists, and File.Delete does not throw for
      // a missing file. On failure this removes the partial output.
      File.Delete(tempPath);
    }
  }
  
  /// <summary>
  /// Example: (10, 1, 20, 3) gives (10 + 60) / 4 = 17.5. Weights summing to zero divide by zero.
  /// </summary>
  public static double WeightedAverage(double value1, double weight1, double value2, double weight2) => (value1 * weight1 + value2 * weight2) / (weight1 + weight2);
}
