/*
 * Tick kinds for import: ask, bid, trade, and their combinations.
 */
namespace Prilarel.Model.Shared
{
    public enum ImportTickType
    {
        Ask,
        Bid,
        BidAsk,
        Trade,
        TradeBidAsk
    }
}
