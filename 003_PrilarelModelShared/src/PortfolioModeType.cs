/*
 * Portfolio run modes numbered 100 to 104, Backtesting through WalkForward.
 */
namespace Prilarel.Model.Shared
{
    public enum PortfolioModeType
    {
        Backtesting = 100,
        Live,
        Optimization,
        Simulation,
        WalkForward
    }
}
