/*
 * Portfolio kinds: automated, manual or paper, numbered 0 to 2.
 */
namespace Prilarel.Model.Shared
{
    public enum PortfolioType
    {
        Automated,
        Manual,
        Paper
    }
}
