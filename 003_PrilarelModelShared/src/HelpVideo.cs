/*
 * Help video topics, numbered 0 to 4 in declaration order.
 */
namespace Prilarel.Model.Shared
{
    public enum HelpVideo
    {
        Community,
        Connections,
        IndicatorsAndAlgorithms,
        StrategyDesktop,
        StandardDesktop
    }
}
