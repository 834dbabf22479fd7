/*
 * Portfolio control states, listed alphabetically, so Initializing is the default value.
 */
namespace Prilarel.Model.Shared
{
    public enum PortfolioControlState 
    {
        Initializing,
        Pausing,
        Ready,
        Running,
        Starting,
    }
}
