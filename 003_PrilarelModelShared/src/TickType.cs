/*
 * Tick sides: ask, bid, last trade, and not last trade.
 */
namespace Prilarel.Model.Shared
{
    public enum TickType
    {
        Ask,
        Bid,
        LastTrade,
        NotLastTrade
    }
}
