// Stand-in for the trading platform: the market behind the CSV file. One symbol, named after the
// file, with the tick size the prices are written with, and its bars, traded around the clock.
using Prilarel.Core.Data;
using Prilarel.Core.Enums;
using Prilarel.Scripts.Api.Interfaces;
using Prilarel.Scripts.Api.Models;

namespace Prilarel.Host;

internal sealed class HostMarket
{
    public HostMarket(BarFile file)
    {
        Name = file.Name;
        Rows = file.Bars;
        var decimals = Math.Min(file.PriceDecimals, 8);
        var tickSize = Math.Pow(10, -decimals);
        Symbol = new Symbol(file.Name, default, file.Name, InstrumentType.PerpetualContract)
        {
            TickSize = tickSize,
            // One point of price is worth one unit of currency.
            TickValue = tickSize,
            Decimals = decimals,
            CurrencyCode = "USD",
            ExchangeCalendar = new AlwaysOpenCalendar(),
        };
        Chart = new HostChart(Rows, Symbol);
    }

    public string Name { get; }
    public IReadOnlyList<CsvBar> Rows { get; }
    public Symbol Symbol { get; }
    public HostChart Chart { get; }

    /// <summary>
    /// A series with no bars yet, to be fed bar by bar.
    /// </summary>
    public BarSeries NewSeries() => new(Symbol, new BarPeriod());

    /// <summary>
    /// A series holding every bar of the file.
    /// </summary>
    public BarSeries FullSeries()
    {
        var series = NewSeries();
        foreach (var row in Rows)
            series[series.Count] = ToBar(row);
        return series;
    }

    /// <summary>
    /// The CSV's time is the time the bar ends.
    /// </summary>
    public static Bar ToBar(CsvBar row) => new(new BarId(new DateTimeOffset(row.Time, TimeSpan.Zero)), row.Open, row.High, row.Low, row.Close, row.Volume);

    private sealed class AlwaysOpenCalendar : IExchangeCalendar
    {
        public DateTime ExchangeDateTimeToUtcDateTime(DateTime exchangeDateTime) => exchangeDateTime;
        public DateTime UtcDateTimeToExchangeDateTime(DateTime utcDateTime) => utcDateTime;
        public bool IsSessionOpen(DateTime utcDateTime, bool isIntraday) => true;
        public IExchangeSession? GetSession(DateTime utcDateTime) => null;
    }
}
