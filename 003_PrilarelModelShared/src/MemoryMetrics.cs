namespace Prilarel.Model.Shared;

/// <summary>
/// represents amount of memory used, free, and total on machine, all in megabyte units
/// </summary>
public class MemoryMetrics
{
  /// <summary>
  /// amount of memory free on machine.
  /// units are in megabytes.
  /// </summary>
  public double FreeMB;

  /// <summary>
  /// amount of total memory on machine.
  /// units are in megabytes.
  /// </summary>
  public double TotalMB;

  /// <summary>
  /// amount of memory used on machine.
  /// units are in megabytes.
  /// </summary>
  public double UsedMB;
}
