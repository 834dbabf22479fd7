/*
 * Trading tool kinds, numbered 0 to 9 from TradePad to TradeCopier.
 */
namespace Prilarel.Model.Shared
{
    public enum TradingToolType
    {
        TradePad,
        Chart,
        DOM,
        DataGrid,
        TimeAndSales,
        Watchlist,
        Workspace,
        AccountSummary,
        L2,
        TradeCopier,
    }
}
