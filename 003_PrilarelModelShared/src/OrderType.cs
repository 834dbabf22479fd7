/*
 * Order kinds numbered from 100: Discretionary is 100, and counting up gives MarketOnOpen 109.
 */
namespace Prilarel.Model.Shared
{
    public enum OrderType
    {
        Discretionary = 100,
        Iceberg,
        Limit,
        LimitIfTouched,
        LimitOnClose,
        LimitOnOpen,
        Market,
        MarketIfTouched,
        MarketOnClose,
        MarketOnOpen,
        /// <summary>
        /// Relative is set to 111, so 110 has no member and the members after it run from Stop
        /// (112) to BracketTrailingStopLimit (126).
        /// </summary>
        Relative = 111,
        Stop,
        StopLimit,
        StopLoss,
        TakeProfit,
        TrailingStopLoss,
        VWAP,
        StopLossTicks,
        TakeProfitTicks,
        TrailingStopLossTicks,
        BracketLimit,
        BracketMarket,
        BracketStop,
        BracketStopLimit,
        BracketTrailingStop,
        BracketTrailingStopLimit,
    }  
}
