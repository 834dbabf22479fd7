using Prilarel.Scripts.Api.Interfaces.Orders;

namespace Prilarel.Scripts.Api.Interfaces;

/// <summary>
/// Defines a trading account.
/// </summary>
public interface IAccount
{
    /// <summary>
    /// The name of the account.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// The base currency code for the account's currency values.
    /// </summary>
    string BaseCurrencyCode { get; }

    /// <summary>
    /// The buying power of the account.
    /// </summary>
    double BuyingPower { get; }

    /// <summary>
    /// The cash value of the account.
    /// </summary>
    double CashValue { get; }

    /// <summary>
    /// The excess initial margin on the account in USD.
    /// </summary>
    double ExcessInitialMargin { get; }

    /// <summary>
    /// The excess intraday margin on the account in USD.
    /// </summary>
    double ExcessIntradayMargin { get; }

    /// <summary>
    /// The gross realized profit/loss of the account in USD.
    /// </summary>
    double GrossRealizedPnL { get; }

    /// <summary>
    /// The initial cash balance of the account in USD.
    /// </summary>
    double InitialCash { get; }

    /// <summary>
    /// The initial margin on the account in USD.
    /// </summary>
    double InitialMargin { get; }

    /// <summary>
    /// The intraday margin on the account in USD.
    /// </summary>
    double IntradayMargin { get; }

    /// <summary>
    /// The net liquidation value (account liquidation in USD).
    /// </summary>
    double NetLiquidation { get; }

    /// <summary>
    /// The realized profit/loss of the account in USD.
    /// </summary>
    double RealizedPnL { get; }

    /// <summary>
    /// The total profit/loss of the account in USD.
    /// </summary>
    double TotalPnL { get; }

    /// <summary>
    /// The unrealized profit/loss of the account in USD.
    /// </summary>
    double UnrealizedPnL { get; }

    /// <summary>
    /// The total cash balance of the account in USD.
    /// </summary>
    double Cash { get; }

    /// <summary>
    /// The total account equity in USD.
    /// </summary>
    double Equity { get; }

    /// <summary>
    /// The excess margin, in USD.
    /// </summary>
    double ExcessEquity { get; }

    /// <summary>
    /// The market value of account in USD.
    /// </summary>
    double MarketValue { get; }

    /// <summary>
    /// The initial margin requirement on the account effective overnight in USD.
    /// </summary>
    double InitialMarginOvernight { get; }

    /// <summary>
    /// The maintenance margin on the account in USD.
    /// </summary>
    double MaintenanceMargin { get; }

    /// <summary>
    /// The maintenance margin on the account effective overnight in USD.
    /// </summary>
    double MaintenanceMarginOvernight { get; }

    /// <summary>
    /// The net liquidation value in USD.
    /// </summary>
    double NetLiquidationValue { get; }

    /// <summary>
    /// The total net value in USD.
    /// </summary>
    double TotalNetValue { get; }

    /// <summary>
    /// The open positions on the account.
    /// </summary>
    IReadOnlyList<IPosition> Positions { get; }
}
