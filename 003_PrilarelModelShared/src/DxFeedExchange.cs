/*
 * Lists dxFeed exchange feeds by level, L1 or L2; values are implicit, so NONE is last with value
 * 13.
 */
namespace Prilarel.Model.Shared
{
    public enum DxFeedExchange
    {
        CTAUTP_L1,
        CMEGroup_L1,
        CME_L1,
        CBOT_L1,
        NYMEX_L1,
        COMEX_L1,
        EUREX_L1,
        BIST_L1, 
        CMEGroup_L2,
        CME_L2, 
        CBOT_L2,
        NYMEX_L2,
        COMEX_L2,
        NONE
    }
}
