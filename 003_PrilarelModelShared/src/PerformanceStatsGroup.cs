/*
 * Groupings of performance statistics, numbered 0 to 6 alphabetically.
 */
namespace Prilarel.Model.Shared
{
    public enum PerformanceStatsGroup
    {
        Custom,
        IndexMetrics,
        Losing,
        Metrics,
        Summary,
        Total,
        Winning
    }
}
