using Prilarel.Scripts.Api.Enums;
using Prilarel.Scripts.Api.Interfaces;
using Prilarel.Scripts.Api.Interfaces.Orders;
using Prilarel.Core;

namespace Prilarel.Scripts.Api.Bases;

/// <summary>
/// Base class for trading scripts. Every order call and every account, symbol, position and
/// pending-order read is passed straight to OrderManager, so the class itself holds no trading
/// state.
/// </summary>
public abstract class TradingScript : SymbolScript, IOrderManager
{
    /// <summary>
    /// The symbol being traded by this script.
    /// </summary>
    public ISymbol Symbol => OrderManager.Symbol;

    /// <summary>
    /// The account being used for trading by this script.
    /// </summary>
    public IAccount Account => OrderManager.Account;

    /// <summary>
    /// The orders that are currently pending.
    /// </summary>
    public IReadOnlyList<IOrder> PendingOrders => OrderManager.PendingOrders;

    /// <summary>
    /// The current position for the symbol.
    /// </summary>
    public IPosition Position => OrderManager.Position;

    /// <summary>
    /// Initialized to null! and assigned internally by the host. Any member that passes through to
    /// it throws a NullReferenceException if used before the host assigns it, including from a
    /// constructor.
    /// </summary>
    internal IOrderManager OrderManager { get; set; } = null!;

    /// <summary>
    /// The type of the current test running this script.
    /// </summary>
    public RunType RunType => RunType.Live;

    /// <summary>
    /// Called when an order is updated (created, modified, cancelled, filled).
    /// </summary>
    /// <param name="order">The order that was updated.</param>
    [DoNotWrap]
    protected internal virtual void OnOrderUpdate(IOrder order)
    {
    }

    /// <summary>
    /// Called when an order fill is updated (if using Level 2 data).
    /// </summary>
    /// <param name="order">The order that was updated.</param>
    [DoNotWrap]
    protected internal virtual void OnOrderFillUpdate(IOrder order)
    {
    }

    /// <summary>
    /// Called when the position is updated.
    /// </summary>
    [DoNotWrap]
    protected internal virtual void OnPositionUpdate()
    {
    }

    /// <summary>
    /// Called when a bar is updated.
    /// </summary>
    /// <remarks><b>TRADING STRATEGIES:</b> The strategy will execute either on every tick or on every bar close,
    /// depending on the selected price mode in the strategy settings.</remarks>
    [DoNotWrap]
    [Obsolete("Use OnBar instead.")]
    protected internal virtual void OnBarUpdate()
    {
    }

    /// <summary>
    /// Called when a new bar becomes available or when an intrabar tick arrives on the
    /// last bar (if using intrablock calculations).
    /// </summary>
    /// <param name="index">
    /// The bar index that triggered the callback. When the bar is newly closed,
    /// this equals the index of the last bar in the series (e.g., "close" or "close[1]").
    /// </param>
    /// <remarks><b>TRADING STRATEGIES:</b> The strategy will execute either on every tick or on every bar close,
    /// depending on the selected price mode in the strategy settings.</remarks>
    [DoNotWrap]
    protected internal virtual void OnBar(int index)
    {
    }

    // PRIMARY METHODS

    /// <summary>
    /// Places a market order immediately at the best available price.
    /// </summary>
    /// <param name="action">The order action (buy/sell/sell short/buy to cover).</param>
    /// <param name="quantity">The quantity to trade.</param>
    /// <param name="timeInForce">The time-in-force for the order. Default is <see cref="TimeInForce.Day"/>.</param>
    /// <param name="comment">An optional comment or identifier for the order.</param>
    /// <returns>The placed order.</returns>
    public IOrder ExecuteMarketOrder(OrderAction action, double quantity, TimeInForce timeInForce = TimeInForce.Day, string comment = "")
        => OrderManager.ExecuteMarketOrder(action, quantity, timeInForce, comment);

    /// <summary>
    /// Places an order with the specified parameters.
    /// </summary>
    /// <param name="action">The order action (buy/sell/sell short/buy to cover).</param>
    /// <param name="type">The order type (Market/Limit/Stop/StopLimit).</param>
    /// <param name="quantity">The quantity to trade.</param>
    /// <param name="stopPrice">The stop price for Stop and StopLimit orders. Pass null if not applicable.</param>
    /// <param name="limitPrice">The limit price for Limit and StopLimit orders. Pass null if not applicable.</param>
    /// <param name="timeInForce">The time-in-force for the order. Default is <see cref="TimeInForce.Day"/>.</param>
    /// <param name="comment">An optional comment or identifier for the order.</param>
    /// <returns>The placed order.</returns>
    public IOrder PlaceOrder(OrderAction action, OrderType type, double quantity, double? stopPrice, double? limitPrice, TimeInForce timeInForce = TimeInForce.Day, string comment = "")
        => OrderManager.PlaceOrder(action, type, quantity, stopPrice, limitPrice, timeInForce, comment);

    /// <summary>
    /// Places a limit order that will execute only at the specified limit price or better.
    /// </summary>
    /// <param name="action">The order action (buy/sell/sell short/buy to cover).</param>
    /// <param name="quantity">The quantity to trade.</param>
    /// <param name="limitPrice">The limit price. The order will only execute at this price or more favorable.</param>
    /// <param name="timeInForce">The time-in-force for the order. Default is <see cref="TimeInForce.Day"/>.</param>
    /// <param name="comment">An optional comment or identifier for the order.</param>
    /// <returns>The placed limit order.</returns>
    public IOrder PlaceLimitOrder(OrderAction action, double quantity, double limitPrice, TimeInForce timeInForce = TimeInForce.Day, string comment = "")
        => OrderManager.PlaceLimitOrder(action, quantity, limitPrice, timeInForce, comment);

    /// <summary>
    /// Places a stop limit order that combines the features of both stop and limit orders.
    /// Once the stop price is reached, the order becomes a limit order at the specified limit price.
    /// </summary>
    /// <param name="action">The order action (buy/sell/sell short/buy to cover).</param>
    /// <param name="quantity">The quantity to trade.</param>
    /// <param name="stopPrice">The stop trigger price.</param>
    /// <param name="limitPrice">The limit price. The order will only execute at this price or more favorable.</param>
    /// <param name="timeInForce">The time-in-force for the order. Default is <see cref="TimeInForce.Day"/>.</param>
    /// <param name="comment">An optional comment or identifier for the order.</param>
    /// <returns>The placed stop limit order.</returns>
    public IOrder PlaceStopLimitOrder(OrderAction action, double quantity, double stopPrice, double limitPrice, TimeInForce timeInForce = TimeInForce.Day, string comment = "")
        => OrderManager.PlaceStopLimitOrder(action, quantity, stopPrice, limitPrice, timeInForce, comment);

    /// <summary>
    /// Places a stop order (also known as stop market order) that becomes a market order when the stop price is reached.
    /// </summary>
    /// <param name="action">The order action (buy/sell/sell short/buy to cover).</param>
    /// <param name="quantity">The quantity to trade.</param>
    /// <param name="stopPrice">The stop trigger price.</param>
    /// <param name="timeInForce">The time-in-force for the order. Default is <see cref="TimeInForce.Day"/>.</param>
    /// <param name="comment">An optional comment or identifier for the order.</param>
    /// <returns>The placed stop market order.</returns>
    public IOrder PlaceStopOrder(OrderAction action, double quantity, double stopPrice, TimeInForce timeInForce = TimeInForce.Day, string comment = "")
        => OrderManager.PlaceStopOrder(action, quantity, stopPrice, timeInForce, comment);

    /// <summary>
    /// Sets a stop loss order for the specified order at a fixed price.
    /// </summary>
    /// <param name="order">The order for which to set the stop loss.</param>
    /// <param name="stopPrice">The stop loss price.</param>
    /// <param name="comment">An optional comment or identifier for the stop loss order.</param>
    /// <returns>The placed stop loss order.</returns>
    public IOrder SetStopLoss(IOrder order, double stopPrice, string comment = "")
        => OrderManager.SetStopLoss(order, stopPrice, comment);

    /// <summary>
    /// Sets a stop loss order for the specified order at a number of ticks away from the order's entry price.
    /// </summary>
    /// <param name="order">The order for which to set the stop loss.</param>
    /// <param name="ticks">The number of ticks away from the order's entry price.</param>
    /// <param name="comment">An optional comment or identifier for the stop loss order.</param>
    /// <returns>The placed stop loss order.</returns>
    public IOrder SetStopLossTicks(IOrder order, int ticks, string comment = "")
        => OrderManager.SetStopLossTicks(order, ticks, comment);

    /// <summary>
    /// Sets a stop loss order for the specified order at a percentage away from the order's entry price.
    /// </summary>
    /// <param name="order">The order for which to set the stop loss.</param>
    /// <param name="percent">The percentage away from the order's entry price (e.g., 1.5 for 1.5%).</param>
    /// <param name="comment">An optional comment or identifier for the stop loss order.</param>
    /// <returns>The placed stop loss order.</returns>
    public IOrder SetStopLossPercent(IOrder order, double percent, string comment = "")
        => OrderManager.SetStopLossPercent(order, percent, comment);

    /// <summary>
    /// Sets a take profit order for the specified order at a fixed price.
    /// </summary>
    /// <param name="order">The order for which to set the take profit.</param>
    /// <param name="limitPrice">The take profit limit price.</param>
    /// <param name="comment">An optional comment or identifier for the take profit order.</param>
    /// <returns>The placed take profit order.</returns>
    public IOrder SetTakeProfit(IOrder order, double limitPrice, string comment = "")
        => OrderManager.SetTakeProfit(order, limitPrice, comment);

    /// <summary>
    /// Sets a take profit order for the specified order at a number of ticks away from the order's entry price.
    /// </summary>
    /// <param name="order">The order for which to set the take profit.</param>
    /// <param name="ticks">The number of ticks away from the order's entry price.</param>
    /// <param name="comment">An optional comment or identifier for the take profit order.</param>
    /// <returns>The placed take profit order.</returns>
    public IOrder SetTakeProfitTicks(IOrder order, int ticks, string comment = "")
        => OrderManager.SetTakeProfitTicks(order, ticks, comment);

    /// <summary>
    /// Sets a take profit order for the specified order at a percentage away from the order's entry price.
    /// </summary>
    /// <param name="order">The order for which to set the take profit.</param>
    /// <param name="percent">The percentage away from the order's entry price (e.g., 2.5 for 2.5%).</param>
    /// <param name="comment">An optional comment or identifier for the take profit order.</param>
    /// <returns>The placed take profit order.</returns>
    public IOrder SetTakeProfitPercent(IOrder order, double percent, string comment = "")
        => OrderManager.SetTakeProfitPercent(order, percent, comment);

    /// <summary>
    /// Modifies an existing order.
    /// </summary>
    /// <param name="order">The order to modify.</param>
    /// <param name="quantity">The new quantity for the order.</param>
    /// <param name="stopPrice">The new stop price. Pass null if the order doesn't use a stop price.</param>
    /// <param name="limitPrice">The new limit price. Pass null if the order doesn't use a limit price.</param>
    /// <param name="timeInForce">The new time-in-force for the order. Default is <see cref="TimeInForce.Day"/>.</param>
    public void ModifyOrder(IOrder order, double quantity, double? stopPrice, double? limitPrice, TimeInForce timeInForce = TimeInForce.Day)
        => OrderManager.ModifyOrder(order, quantity, stopPrice, limitPrice, timeInForce);

    /// <summary>
    /// Cancels an order.
    /// </summary>
    /// <param name="order">The order to cancel.</param>
    /// <param name="comment">An optional comment explaining the cancellation reason.</param>
    /// <param name="cancelSilently">
    /// If true, the order will not be shown as cancelled in the UI. 
    /// This is useful when you need to cancel an order programmatically 
    /// (e.g., during downtime recovery when reattaching to a position) without cluttering the UI.
    /// </param>
    public void CancelOrder(IOrder order, string comment = "", bool cancelSilently = false)
        => OrderManager.CancelOrder(order, comment, cancelSilently);

    /// <summary>
    /// Closes the current position for the trading symbol.
    /// </summary>
    /// <param name="comment">An optional comment for the close position order.</param>
    public void ClosePosition(string comment = "")
        => OrderManager.ClosePosition(comment);

    /// <summary>
    /// Gets the exchange rate between two currencies.
    /// </summary>
    /// <param name="fromCurrency">The currency code to convert from.</param>
    /// <param name="toCurrency">The currency code to convert to.</param>
    /// <returns>The exchange rate, or 1 if either currency is not supported.</returns>
    public double GetExchangeRate(string fromCurrency, string toCurrency)
        => OrderManager.GetExchangeRate(fromCurrency, toCurrency);

    /// <summary>
    /// Gets the expected fill price for an order based on its type:
    /// - Market: Estimated average fill price based on current volume at the top level
    /// - Limit: The limit price
    /// - Stop: The stop price
    /// - Stop Limit: The limit price
    /// </summary>
    /// <param name="order">The order to get the expected price for.</param>
    /// <returns>The expected fill price for the order.</returns>
    public double GetOrderExpectedPrice(IOrder order)
        => OrderManager.GetOrderExpectedPrice(order);
}
