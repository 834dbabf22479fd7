/*
 * Historical data buckets: one common bucket first, then equities, forex and futures buckets, each
 * split by granularity or data kind such as days, minutes, quotes or trades.
 */
namespace Prilarel.Model.Shared
{
    public enum HistoricalDataBucket
    {
        Common,

        EquitiesActions,
        EquitiesDays,
        EquitiesFundamentals,
        EquitiesMinutes,
        EquitiesQuotes,
        EquitiesQuotesNbbo,
        EquitiesTrades,

        ForexDays,
        ForexMinutes,
        ForexQuotes,

        FuturesDays,
        FuturesMinutes,
        FuturesQuotes,
        FuturesTrades
    }
}
