/*
 * Supplies the fixed file names for chart, history, real-time and resource data; meta.dat and
 * meta.xml are separate names for history and resource metadata.
 */
namespace Prilarel.Model.Shared;

/// <summary>
/// Gets standard file names
/// </summary>
public static class UtilityFileExtension
{

    public static string Chart => "chart.xml";

    public static string HistoryData => "history.dat";

    public static string HistoryMetaData => "meta.dat";

    public static string HistoryTempData => "temp.dat";

    public static string RealTimeData => "realtime.dat";

    public static string ResourceData => "data.xml";

    public static string ResourceMeta => "meta.xml";
}
