// Stand-in for the trading platform: a paper broker. It is a trading script's adapter and order
// manager at once: orders are filled against the CSV's bars, and it keeps the position and the
// account, reporting each change back to the script the way the platform does.
using System.Globalization;
using Prilarel.Scripts.Api;
using Prilarel.Scripts.Api.Bases;
using Prilarel.Scripts.Api.Enums;
using Prilarel.Scripts.Api.Interfaces;
using Prilarel.Scripts.Api.Interfaces.Orders;

namespace Prilarel.Host;

internal sealed class PaperTrading : HostAdapter, IStrategyOrderManager, ITradeManagementStrategyScriptBase
{
    public const double StartingCash = 100_000;

    private readonly List<PaperOrder> _orders = [];
    private readonly List<PaperTrade> _trades = [];
    private readonly CommissionSimulator? _commissionSimulator;
    private double _quantity;
    private double _averagePrice;
    private double _grossRealized;
    private double _commission;
    private double _lastPrice = double.NaN;
    private DateTime _time;

    public PaperTrading(Script script, HostMarket market, RunType runType, CommissionSimulator? commissionSimulator = null, bool quiet = false)
        : base(script, market, quiet)
    {
        RunType = runType;
        _commissionSimulator = commissionSimulator;
        Position = new PaperPosition(this);
        Account = new PaperAccount(this);
    }

    public ISymbol Symbol => Market.Symbol;
    public IAccount Account { get; }
    public IPosition Position { get; }
    public IReadOnlyList<IOrder> PendingOrders => _orders.Where(o => o.Status == OrderStatus.Pending).ToList();
    public RunType RunType { get; }
    public bool IsActive { get; private set; } = true;
    public IReadOnlyList<PaperOrder> Orders => _orders;

    internal double SignedQuantity => _quantity;
    internal double AveragePrice => _averagePrice;
    internal double LastPrice => _lastPrice;
    internal double GrossRealized => _grossRealized;
    internal double Commission => _commission;
    internal double Unrealized => _quantity == 0 || double.IsNaN(_lastPrice) ? 0 : _quantity * (_lastPrice - _averagePrice) * Symbol.PointValue;
    internal double NetProfit => _grossRealized - _commission + Unrealized;
    internal IReadOnlyList<PaperTrade> Trades => _trades;

    public void Start()
    {
        IsActive = true;
        Log("trade management started");
    }

    public void Stop()
    {
        IsActive = false;
        Log("trade management stopped");
    }

    #region Bars

    /// <summary>
    /// A new bar has arrived: pending orders whose price it reached are filled, in the order they
    /// were placed, before the script sees the bar.
    /// </summary>
    public void OnNewBar(int index, CsvBar bar)
    {
        _time = bar.Time;
        foreach (var order in _orders.Where(o => o.Status == OrderStatus.Pending).ToList())
        {
            // Attached orders work only once their entry is filled; a sibling's fill may have
            // cancelled this one meanwhile.
            if (order.Status != OrderStatus.Pending || order.Parent is { Status: not OrderStatus.Executed })
                continue;

            if (FillPrice(order, bar) is { } price)
                Fill(order, price, $"on bar {index}");
        }
        _lastPrice = bar.Close;
    }

    private static double? FillPrice(PaperOrder order, CsvBar bar)
    {
        switch (order.Type)
        {
            case OrderType.Market:
                return bar.Open;
            case OrderType.Limit:
                return LimitFill(order, bar, order.LimitPrice!.Value);
            case OrderType.Stop:
                return StopFill(order, bar, order.StopPrice!.Value);
            default:
                // A stop limit becomes a limit order once its stop is reached, on the same bar.
                order.IsTriggered |= StopFill(order, bar, order.StopPrice!.Value) != null;
                return order.IsTriggered ? LimitFill(order, bar, order.LimitPrice!.Value) : null;
        }
    }

    private static double? LimitFill(PaperOrder order, CsvBar bar, double limit)
        => order.IsBuy
            ? bar.Low <= limit ? Math.Min(bar.Open, limit) : null
            : bar.High >= limit ? Math.Max(bar.Open, limit) : null;

    private static double? StopFill(PaperOrder order, CsvBar bar, double stop)
        => order.IsBuy
            ? bar.High >= stop ? Math.Max(bar.Open, stop) : null
            : bar.Low <= stop ? Math.Min(bar.Open, stop) : null;

    #endregion

    #region Orders

    public IOrder ExecuteMarketOrder(OrderAction action, double quantity, TimeInForce timeInForce = TimeInForce.Day, string comment = "")
        => Place(action, OrderType.Market, quantity, null, null, timeInForce, comment, null);

    public IOrder PlaceOrder(OrderAction action, OrderType type, double quantity, double? stopPrice, double? limitPrice, TimeInForce timeInForce = TimeInForce.Day, string comment = "")
        => Place(action, type, quantity, stopPrice, limitPrice, timeInForce, comment, null);

    public IOrder PlaceLimitOrder(OrderAction action, double quantity, double limitPrice, TimeInForce timeInForce = TimeInForce.Day, string comment = "")
        => Place(action, OrderType.Limit, quantity, null, limitPrice, timeInForce, comment, null);

    public IOrder PlaceStopOrder(OrderAction action, double quantity, double stopPrice, TimeInForce timeInForce = TimeInForce.Day, string comment = "")
        => Place(action, OrderType.Stop, quantity, stopPrice, null, timeInForce, comment, null);

    public IOrder PlaceStopLimitOrder(OrderAction action, double quantity, double stopPrice, double limitPrice, TimeInForce timeInForce = TimeInForce.Day, string comment = "")
        => Place(action, OrderType.StopLimit, quantity, stopPrice, limitPrice, timeInForce, comment, null);

    public IOrder SetStopLoss(IOrder order, double stopPrice, string comment = "")
        => Attach(order, OrderType.Stop, stopPrice, comment);

    public IOrder SetStopLossTicks(IOrder order, int ticks, string comment = "")
        => Attach(order, OrderType.Stop, EntryOf(order) - Side(order) * ticks * Symbol.TickSize, comment);

    public IOrder SetStopLossPercent(IOrder order, double percent, string comment = "")
        => Attach(order, OrderType.Stop, EntryOf(order) * (1 - Side(order) * percent / 100), comment);

    public IOrder SetTakeProfit(IOrder order, double limitPrice, string comment = "")
        => Attach(order, OrderType.Limit, limitPrice, comment);

    public IOrder SetTakeProfitTicks(IOrder order, int ticks, string comment = "")
        => Attach(order, OrderType.Limit, EntryOf(order) + Side(order) * ticks * Symbol.TickSize, comment);

    public IOrder SetTakeProfitPercent(IOrder order, double percent, string comment = "")
        => Attach(order, OrderType.Limit, EntryOf(order) * (1 + Side(order) * percent / 100), comment);

    public void ModifyOrder(IOrder order, double quantity, double? stopPrice, double? limitPrice, TimeInForce timeInForce = TimeInForce.Day)
    {
        var paperOrder = Pending(order);
        if (quantity <= 0)
            throw new ArgumentOutOfRangeException(nameof(quantity), "the quantity must be positive");

        paperOrder.Quantity = quantity;
        paperOrder.StopPrice = stopPrice;
        paperOrder.LimitPrice = limitPrice;
        paperOrder.TimeInForce = timeInForce;
        CheckPrices(paperOrder);
        Log($"order {paperOrder} modified");
        Notify(s => s.OnOrderUpdate(paperOrder));
    }

    public void CancelOrder(IOrder order, string comment = "", bool cancelSilently = false)
    {
        var paperOrder = Pending(order);
        paperOrder.Status = OrderStatus.Cancelled;
        Log($"order {paperOrder}{(cancelSilently ? " silently" : "")}{(comment.Length > 0 ? $": {comment}" : "")}");

        // Orders attached to a cancelled order go with it.
        foreach (var child in _orders.Where(o => o.Parent == paperOrder && o.Status == OrderStatus.Pending).ToList())
            CancelOrder(child, comment, cancelSilently);

        Notify(s => s.OnOrderUpdate(paperOrder));
    }

    public void ClosePosition(string comment = "")
    {
        if (_quantity > 0)
            ExecuteMarketOrder(OrderAction.Sell, _quantity, TimeInForce.Day, comment);
        else if (_quantity < 0)
            ExecuteMarketOrder(OrderAction.BuyToCover, -_quantity, TimeInForce.Day, comment);
    }

    public void Flatten(string comment = "")
    {
        CancelPendingOrders(true, comment);
        ClosePosition(comment);
    }

    public void CancelPendingOrders(bool includeAttachedOrders, string comment = "")
    {
        foreach (var order in _orders.Where(o => o.Status == OrderStatus.Pending).ToList())
        {
            if (order.Status == OrderStatus.Pending && (includeAttachedOrders || order.Parent == null))
                CancelOrder(order, comment);
        }
    }

    /// <summary>
    /// The paper account knows one currency, so every rate is 1.
    /// </summary>
    public double GetExchangeRate(string fromCurrency, string toCurrency) => 1;

    public double GetOrderExpectedPrice(IOrder order)
    {
        var paperOrder = AsPaper(order);
        return paperOrder.Type switch
        {
            OrderType.Market => _lastPrice,
            OrderType.Stop => paperOrder.StopPrice!.Value,
            _ => paperOrder.LimitPrice!.Value,
        };
    }

    /// <summary>
    /// Builds an order as the platform would before placing it, without placing it.
    /// </summary>
    public PaperOrder Draft(OrderAction action, OrderType type, double quantity, double? stopPrice = null, double? limitPrice = null)
        => new(_orders.Count + 1, action, type, quantity, stopPrice, limitPrice, TimeInForce.Day, "", null);

    private PaperOrder Place(OrderAction action, OrderType type, double quantity, double? stopPrice, double? limitPrice, TimeInForce timeInForce, string comment, PaperOrder? parent)
    {
        if (quantity <= 0)
            throw new ArgumentOutOfRangeException(nameof(quantity), "the quantity must be positive");

        var order = new PaperOrder(_orders.Count + 1, action, type, quantity, stopPrice, limitPrice, timeInForce, comment, parent);
        CheckPrices(order);
        _orders.Add(order);
        Log($"order {order}");
        Notify(s => s.OnOrderUpdate(order));

        // A market order is filled at once at the last price; before the first bar it waits for
        // the next bar's open.
        if (type == OrderType.Market && parent == null && !double.IsNaN(_lastPrice))
            Fill(order, _lastPrice, "at the last price");

        return order;
    }

    private PaperOrder Attach(IOrder order, OrderType type, double price, string comment)
    {
        var entry = AsPaper(order);
        var action = entry.IsBuy ? OrderAction.Sell : OrderAction.BuyToCover;
        price = Symbol.RoundToTick(price);
        return type == OrderType.Stop
            ? Place(action, type, entry.Quantity, price, null, TimeInForce.GoodTillCancel, comment, entry)
            : Place(action, type, entry.Quantity, null, price, TimeInForce.GoodTillCancel, comment, entry);
    }

    private double EntryOf(IOrder order)
    {
        var paperOrder = AsPaper(order);
        return paperOrder.Status == OrderStatus.Executed ? paperOrder.FillPrice : GetOrderExpectedPrice(paperOrder);
    }

    private static int Side(IOrder order) => AsPaper(order).IsBuy ? 1 : -1;

    private static void CheckPrices(PaperOrder order)
    {
        if (order.Type is OrderType.Stop or OrderType.StopLimit && order.StopPrice == null)
            throw new ArgumentException($"a {order.Type} order needs a stop price");
        if (order.Type is OrderType.Limit or OrderType.StopLimit && order.LimitPrice == null)
            throw new ArgumentException($"a {order.Type} order needs a limit price");
    }

    private PaperOrder Pending(IOrder order)
    {
        var paperOrder = AsPaper(order);
        if (paperOrder.Status != OrderStatus.Pending)
            throw new InvalidOperationException($"order #{paperOrder.Id} is {paperOrder.Status}, not pending");
        return paperOrder;
    }

    private static PaperOrder AsPaper(IOrder order)
        => order as PaperOrder ?? throw new ArgumentException("not an order of this account", nameof(order));

    #endregion

    #region Fills and position

    private void Fill(PaperOrder order, double price, string where)
    {
        order.Status = OrderStatus.Executed;
        order.FillPrice = price;
        order.FillTime = _time;

        var commission = _commissionSimulator?.CalculateSafe(Market.Symbol, order.Quantity, price, true) ?? 0;
        _commission += commission;
        UpdatePosition(order, price, commission);
        Log($"order {order} {where}{(_commissionSimulator == null ? "" : $", commission {Num(commission)}")}");

        // A filled exit cancels the other orders attached to the same entry.
        if (order.Parent != null)
        {
            foreach (var sibling in _orders.Where(o => o.Parent == order.Parent && o.Status == OrderStatus.Pending).ToList())
                CancelOrder(sibling, "other exit filled");
        }

        Notify(s => s.OnOrderFillUpdate(order));
        Notify(s => s.OnOrderUpdate(order));
        Notify(s => s.OnPositionUpdate());
    }

    private void UpdatePosition(PaperOrder order, double price, double commission)
    {
        var signed = order.IsBuy ? order.Quantity : -order.Quantity;
        var open = _trades.Count > 0 && _trades[^1].Status == PositionStatus.Open ? _trades[^1] : null;

        if (_quantity == 0 || Math.Sign(_quantity) == Math.Sign(signed))
        {
            _averagePrice = (Math.Abs(_quantity) * _averagePrice + order.Quantity * price) / (Math.Abs(_quantity) + order.Quantity);
            _quantity += signed;
            open ??= Open(order);
            open.Quantity = Math.Abs(_quantity);
            open.EntryPrice = _averagePrice;
            open.Commission += commission;
            return;
        }

        // Reducing, closing or reversing: the closed part realizes its profit.
        var closed = Math.Min(Math.Abs(_quantity), order.Quantity);
        var realized = closed * (price - _averagePrice) * Math.Sign(_quantity) * Symbol.PointValue;
        _grossRealized += realized;
        _quantity += signed;

        if (open != null)
        {
            open.RealizedProfitLoss += realized;
            open.Commission += commission;
            if (_quantity == 0 || Math.Sign(_quantity) == Math.Sign(signed))
            {
                open.Status = PositionStatus.Close;
                open.ExitPrice = price;
                open.ExitOrder = order;
            }
        }

        if (Math.Sign(_quantity) == Math.Sign(signed))
        {
            // Reversed: what is left opens a new trade at this price.
            _averagePrice = price;
            var reversed = Open(order);
            reversed.Quantity = Math.Abs(_quantity);
        }
        else if (_quantity == 0)
        {
            _averagePrice = 0;
        }
    }

    private PaperTrade Open(PaperOrder order)
    {
        var trade = new PaperTrade(this, order) { EntryPrice = order.FillPrice };
        _trades.Add(trade);
        return trade;
    }

    #endregion

    /// <summary>
    /// Order, fill and position callbacks reach trading scripts only; what a callback throws is
    /// the script's error, and the broker carries on.
    /// </summary>
    private void Notify(Action<TradingScript> callback)
    {
        if (Script is not TradingScript tradingScript)
            return;

        try
        {
            callback(tradingScript);
        }
        catch (Exception ex)
        {
            tradingScript.Exception = ex;
        }
    }

    internal static string Num(double value) => value.ToString("0.####", CultureInfo.InvariantCulture);

    public string Summary()
    {
        var position = _quantity == 0
            ? "flat"
            : $"{(_quantity > 0 ? "long" : "short")} {Num(Math.Abs(_quantity))} @ {Num(_averagePrice)}";
        return $"position {position}; realized {Num(_grossRealized)}, unrealized {Num(Unrealized)}, commission {Num(_commission)}, net profit {Num(NetProfit)}";
    }
}

internal sealed class PaperOrder(int id, OrderAction action, OrderType type, double quantity, double? stopPrice, double? limitPrice, TimeInForce timeInForce, string comment, PaperOrder? parent) : IOrder
{
    public int Id { get; } = id;
    public OrderAction Action { get; } = action;
    public OrderType Type { get; } = type;
    public double Quantity { get; set; } = quantity;
    public double? StopPrice { get; set; } = stopPrice;
    public double? LimitPrice { get; set; } = limitPrice;
    public TimeInForce TimeInForce { get; set; } = timeInForce;
    public string Comment { get; } = comment;
    public OrderStatus Status { get; set; } = OrderStatus.Pending;
    public double FillPrice { get; set; } = double.NaN;
    public DateTime? FillTime { get; set; }
    /// <summary>
    /// The entry order a stop loss or take profit is attached to.
    /// </summary>
    public PaperOrder? Parent { get; } = parent;
    internal bool IsTriggered { get; set; }
    internal bool IsBuy => Action is OrderAction.Buy or OrderAction.BuyToCover;

    public override string ToString()
    {
        var prices = (StopPrice is { } stop ? $" stop {PaperTrading.Num(stop)}" : "") + (LimitPrice is { } limit ? $" limit {PaperTrading.Num(limit)}" : "");
        var attached = Parent == null ? "" : $" for #{Parent.Id}";
        var note = Comment.Length > 0 ? $" \"{Comment}\"" : "";
        var state = Status == OrderStatus.Executed ? $"filled @ {PaperTrading.Num(FillPrice)}" : Status.ToString().ToLowerInvariant();
        return $"#{Id} {Action} {PaperTrading.Num(Quantity)} {Type}{prices}{attached}{note} ({state})";
    }
}

internal sealed class PaperTrade(PaperTrading trading, PaperOrder entryOrder) : ITrade
{
    public PositionStatus Status { get; set; } = PositionStatus.Open;
    public double EntryPrice { get; set; }
    public double ExitPrice { get; set; }
    public double Quantity { get; set; }
    public double Commission { get; set; }
    public OrderDirection Direction { get; } = entryOrder.IsBuy ? OrderDirection.Long : OrderDirection.Short;
    public double UnrealizedProfitLoss => Status == PositionStatus.Open ? trading.Unrealized : 0;
    public double RealizedProfitLoss { get; set; }
    public double CurrentPrice => trading.LastPrice;
    ISymbol IPositionBase.Symbol { get; set; } = trading.Symbol;
    public IOrder EntryOrder { get; } = entryOrder;
    public IOrder? ExitOrder { get; set; }
}

internal sealed class PaperPosition(PaperTrading trading) : IPosition
{
    public PositionStatus Status => trading.SignedQuantity == 0 ? PositionStatus.Close : PositionStatus.Open;
    public double EntryPrice => trading.AveragePrice;
    public double ExitPrice => trading.Trades.LastOrDefault(t => t.Status == PositionStatus.Close)?.ExitPrice ?? 0;
    public double Quantity => Math.Abs(trading.SignedQuantity);
    public double Commission => trading.Commission;
    public OrderDirection Direction => trading.SignedQuantity < 0 ? OrderDirection.Short : OrderDirection.Long;
    public double UnrealizedProfitLoss => trading.Unrealized;
    public double RealizedProfitLoss => trading.GrossRealized;
    public double CurrentPrice => trading.LastPrice;
    ISymbol IPositionBase.Symbol { get; set; } = trading.Symbol;
    public IEnumerable<ITrade> Trades => trading.Trades;
}

/// <summary>
/// One paper account in the symbol's currency, with no margin requirements.
/// </summary>
internal sealed class PaperAccount(PaperTrading trading) : IAccount
{
    public string Name => "Paper";
    public string BaseCurrencyCode => trading.Symbol.CurrencyCode;
    public double BuyingPower => Equity;
    public double CashValue => Cash;
    public double ExcessInitialMargin => Equity;
    public double ExcessIntradayMargin => Equity;
    public double GrossRealizedPnL => trading.GrossRealized;
    public double InitialCash => PaperTrading.StartingCash;
    public double InitialMargin => 0;
    public double IntradayMargin => 0;
    public double NetLiquidation => Equity;
    public double RealizedPnL => trading.GrossRealized - trading.Commission;
    public double TotalPnL => trading.NetProfit;
    public double UnrealizedPnL => trading.Unrealized;
    public double Cash => InitialCash + RealizedPnL;
    public double Equity => Cash + UnrealizedPnL;
    public double ExcessEquity => Equity;
    public double MarketValue => trading.SignedQuantity * trading.LastPrice * trading.Symbol.PointValue;
    public double InitialMarginOvernight => 0;
    public double MaintenanceMargin => 0;
    public double MaintenanceMarginOvernight => 0;
    public double NetLiquidationValue => Equity;
    public double TotalNetValue => Equity;
    public IReadOnlyList<IPosition> Positions => trading.SignedQuantity == 0 ? [] : [trading.Position];
}
