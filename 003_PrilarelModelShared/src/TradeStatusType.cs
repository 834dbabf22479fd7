/*
 * Trade status filter; Any (2) matches both open and closed.
 */
namespace Prilarel.Model.Shared
{
    public enum TradeStatusType
    {
        Open,
        Closed,
        Any
    }
}
