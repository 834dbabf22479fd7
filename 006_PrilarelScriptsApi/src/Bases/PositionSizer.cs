using System;
using System.Collections.Generic;
using Prilarel.Scripts.Api.Enums;
using Prilarel.Scripts.Api.Interfaces;
using Prilarel.Scripts.Api.Interfaces.Orders;

namespace Prilarel.Scripts.Api.Bases;

/// <summary>
/// Provides an abstract base class for position sizing strategies.
/// </summary>
[Obsolete("Will be removed in the next version.")]
public abstract class PositionSizer : SymbolScript, IOrderAccessor
{
    protected PositionSizer() { }

    /// <summary>
    /// Forwards to the host accessor so sizing code can convert amounts between account and symbol
    /// currencies.
    /// </summary>
    public double GetExchangeRate(string fromCurrency, string toCurrency)
    {
        return OrderAccessor.GetExchangeRate(fromCurrency, toCurrency);
    }

    /// <summary>
    /// Calculates and returns the position size for a given order based on specified risk parameters and account
    /// balance.
    /// </summary>
    /// <param name="order">The order for which the position size is to be calculated.</param>
    /// <returns>The calculated position size as a double.</returns>
    protected internal abstract double GetPositionSize(IOrder order);

    /// <summary>
    /// Gets the symbol associated with this script.
    /// </summary>
    public ISymbol Symbol => OrderAccessor.Symbol;

    /// <summary>
    /// Gets the account associated with this strategy.
    /// </summary>
    public IAccount Account => OrderAccessor.Account;

    /// <summary>
    /// Gets the collection of pending orders for this strategy.
    /// </summary>
    public IReadOnlyList<IOrder> PendingOrders => OrderAccessor.PendingOrders;

    /// <summary>
    /// Gets the current position for this strategy.
    /// </summary>
    public IPosition Position => OrderAccessor.Position;

    /// <summary>
    /// Set by the host. Every accessor member below delegates to it and throws while it is still
    /// unset.
    /// </summary>
    internal IOrderAccessor OrderAccessor { get; set; } = null!;
    /// <summary>
    /// Always Live, however the sizer is actually run; unlike Strategy, there is no override.
    /// </summary>
    public RunType RunType => RunType.Live;
}
