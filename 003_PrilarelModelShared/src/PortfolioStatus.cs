/*
 * Portfolio status values, listed alphabetically, so Finalized is 0.
 */
namespace Prilarel.Model.Shared
{
    public enum PortfolioStatus 
    {
        Finalized,
        Initialized,
        Pause,
        Reset,
        Start
    }
}
