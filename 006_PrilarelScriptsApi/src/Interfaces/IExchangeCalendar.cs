/*
 * Converts between exchange and UTC times, checks whether a session is open, and finds the session
 * for a time.
 */
namespace Prilarel.Scripts.Api.Interfaces;

public interface IExchangeCalendar
{
    DateTime ExchangeDateTimeToUtcDateTime(DateTime exchangeDateTime);
    bool IsSessionOpen(DateTime utcDateTime, bool isIntraday);
    DateTime UtcDateTimeToExchangeDateTime(DateTime utcDateTime);
    IExchangeSession? GetSession(DateTime utcDateTime);
}
