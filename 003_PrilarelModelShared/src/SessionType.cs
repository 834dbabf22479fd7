/*
 * Trading session kinds: RTH is 0 and ETH is 1.
 */
namespace Prilarel.Model.Shared
{
    public enum SessionType
    {
        RTH,
        ETH
    }
}
