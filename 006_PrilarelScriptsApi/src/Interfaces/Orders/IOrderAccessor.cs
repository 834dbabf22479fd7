using Prilarel.Scripts.Api.Enums;

namespace Prilarel.Scripts.Api.Interfaces.Orders;

/// <summary>
/// Interface for accessing trading account information.
/// </summary>
public interface IOrderAccessor
{
    /// <summary>
    /// The symbol being traded by this script.
    /// </summary>
    ISymbol Symbol { get; }

    /// <summary>
    /// The account being used for trading by this script.
    /// </summary>
    IAccount Account { get; }

    /// <summary>
    /// The orders that are currently pending.
    /// </summary>
    IReadOnlyList<IOrder> PendingOrders { get; }

    /// <summary>
    /// The current position for the symbol.
    /// </summary>
    IPosition Position { get; }

    /// <summary>
    /// Tells whether the script is running a backtest, an optimization or live. TradingScript
    /// always reports Live here.
    /// </summary>
    RunType RunType { get; }

    /// <summary>
    /// Gets the exchange rate between two currencies.
    /// </summary>
    /// <param name="fromCurrency">The currency code to convert from.</param>
    /// <param name="toCurrency">The currency code to convert to.</param>
    /// <returns>The exchange rate, or 1 if either currency is not supported.</returns>
    double GetExchangeRate(string fromCurrency, string toCurrency);
}
