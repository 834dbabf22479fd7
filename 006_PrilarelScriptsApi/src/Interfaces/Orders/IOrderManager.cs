using Prilarel.Scripts.Api.Enums;

namespace Prilarel.Scripts.Api.Interfaces.Orders;

/// <summary>
/// Interface for order management operations.
/// </summary>
public interface IOrderManager : IOrderAccessor
{
    /// <summary>
    /// Places a market order immediately at the best available price.
    /// </summary>
    /// <param name="action">The order action (buy/sell/sell short/buy to cover).</param>
    /// <param name="quantity">The quantity to trade.</param>
    /// <param name="timeInForce">The time-in-force for the order. Default is <see cref="TimeInForce.Day"/>.</param>
    /// <param name="comment">An optional comment or identifier for the order.</param>
    /// <returns>The placed order.</returns>
    IOrder ExecuteMarketOrder(OrderAction action, double quantity, TimeInForce timeInForce = TimeInForce.Day, string comment = "");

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
    IOrder PlaceOrder(OrderAction action, OrderType type, double quantity, double? stopPrice, double? limitPrice, TimeInForce timeInForce = TimeInForce.Day, string comment = "");

    /// <summary>
    /// Places a limit order that will execute only at the specified limit price or better.
    /// </summary>
    /// <param name="action">The order action (buy/sell/sell short/buy to cover).</param>
    /// <param name="quantity">The quantity to trade.</param>
    /// <param name="limitPrice">The limit price. The order will only execute at this price or more favorable.</param>
    /// <param name="timeInForce">The time-in-force for the order. Default is <see cref="TimeInForce.Day"/>.</param>
    /// <param name="comment">An optional comment or identifier for the order.</param>
    /// <returns>The placed limit order.</returns>
    IOrder PlaceLimitOrder(OrderAction action, double quantity, double limitPrice, TimeInForce timeInForce = TimeInForce.Day, string comment = "");

    /// <summary>
    /// Places a stop order (also known as stop market order) that becomes a market order when the stop price is reached.
    /// </summary>
    /// <param name="action">The order action (buy/sell/sell short/buy to cover).</param>
    /// <param name="quantity">The quantity to trade.</param>
    /// <param name="stopPrice">The stop trigger price.</param>
    /// <param name="timeInForce">The time-in-force for the order. Default is <see cref="TimeInForce.Day"/>.</param>
    /// <param name="comment">An optional comment or identifier for the order.</param>
    /// <returns>The placed stop market order.</returns>
    IOrder PlaceStopOrder(OrderAction action, double quantity, double stopPrice, TimeInForce timeInForce = TimeInForce.Day, string comment = "");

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
    IOrder PlaceStopLimitOrder(OrderAction action, double quantity, double stopPrice, double limitPrice, TimeInForce timeInForce = TimeInForce.Day, string comment = "");

    /// <summary>
    /// Sets a stop loss order for the specified order at a fixed price.
    /// </summary>
    /// <param name="order">The order for which to set the stop loss.</param>
    /// <param name="stopPrice">The stop loss price.</param>
    /// <param name="comment">An optional comment or identifier for the stop loss order.</param>
    /// <returns>The placed stop loss order.</returns>
    IOrder SetStopLoss(IOrder order, double stopPrice, string comment = "");

    /// <summary>
    /// Sets a stop loss order for the specified order at a number of ticks away from the order's entry price.
    /// </summary>
    /// <param name="order">The order for which to set the stop loss.</param>
    /// <param name="ticks">The number of ticks away from the order's entry price.</param>
    /// <param name="comment">An optional comment or identifier for the stop loss order.</param>
    /// <returns>The placed stop loss order.</returns>
    IOrder SetStopLossTicks(IOrder order, int ticks, string comment = "");

    /// <summary>
    /// Sets a stop loss order for the specified order at a percentage away from the order's entry price.
    /// </summary>
    /// <param name="order">The order for which to set the stop loss.</param>
    /// <param name="percent">The percentage away from the order's entry price (e.g., 1.5 for 1.5%).</param>
    /// <param name="comment">An optional comment or identifier for the stop loss order.</param>
    /// <returns>The placed stop loss order.</returns>
    IOrder SetStopLossPercent(IOrder order, double percent, string comment = "");

    /// <summary>
    /// Sets a take profit order for the specified order at a fixed price.
    /// </summary>
    /// <param name="order">The order for which to set the take profit.</param>
    /// <param name="limitPrice">The take profit limit price.</param>
    /// <param name="comment">An optional comment or identifier for the take profit order.</param>
    /// <returns>The placed take profit order.</returns>
    IOrder SetTakeProfit(IOrder order, double limitPrice, string comment = "");

    /// <summary>
    /// Sets a take profit order for the specified order at a number of ticks away from the order's entry price.
    /// </summary>
    /// <param name="order">The order for which to set the take profit.</param>
    /// <param name="ticks">The number of ticks away from the order's entry price.</param>
    /// <param name="comment">An optional comment or identifier for the take profit order.</param>
    /// <returns>The placed take profit order.</returns>
    IOrder SetTakeProfitTicks(IOrder order, int ticks, string comment = "");

    /// <summary>
    /// Sets a take profit order for the specified order at a percentage away from the order's entry price.
    /// </summary>
    /// <param name="order">The order for which to set the take profit.</param>
    /// <param name="percent">The percentage away from the order's entry price (e.g., 2.5 for 2.5%).</param>
    /// <param name="comment">An optional comment or identifier for the take profit order.</param>
    /// <returns>The placed take profit order.</returns>
    IOrder SetTakeProfitPercent(IOrder order, double percent, string comment = "");

    /// <summary>
    /// Modifies an existing order.
    /// </summary>
    /// <param name="order">The order to modify.</param>
    /// <param name="quantity">The new quantity for the order.</param>
    /// <param name="stopPrice">The new stop price. Pass null if the order doesn't use a stop price.</param>
    /// <param name="limitPrice">The new limit price. Pass null if the order doesn't use a limit price.</param>
    /// <param name="timeInForce">The new time-in-force for the order. Default is <see cref="TimeInForce.Day"/>.</param>
    void ModifyOrder(IOrder order, double quantity, double? stopPrice, double? limitPrice, TimeInForce timeInForce = TimeInForce.Day);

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
    void CancelOrder(IOrder order, string comment = "", bool cancelSilently = false);

    /// <summary>
    /// Closes the current position for the trading symbol.
    /// </summary>
    /// <param name="comment">An optional comment for the close position order.</param>
    void ClosePosition(string comment = "");

    /// <summary>
    /// Gets the expected fill price for an order based on its type:
    /// - Market: Estimated average fill price based on current volume at the top level
    /// - Limit: The limit price
    /// - Stop: The stop price
    /// - Stop Limit: The limit price
    /// </summary>
    /// <param name="order">The order to get the expected price for.</param>
    /// <returns>The expected fill price for the order.</returns>
    double GetOrderExpectedPrice(IOrder order);
}
