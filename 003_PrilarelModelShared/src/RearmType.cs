/*
 * When an alert rearms: immediately, never, on reversal, portfolio start, elapsed time, or alert
 * removal.
 */
namespace Prilarel.Model.Shared
{
    public enum RearmType
    {
        Immediately,
        Never,
        OnConditionReversed,
        OnPortfolioStart,
        OnTimeElapsed,
        RemoveAlert
    }
}
