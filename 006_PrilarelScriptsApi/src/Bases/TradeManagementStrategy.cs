using Prilarel.Core;
using Prilarel.Scripts.Api.Interfaces.Orders;

namespace Prilarel.Scripts.Api.Bases;

/// <summary>
/// Represents the base class for TMS strategies for trading with Prilarel
/// </summary>
public abstract class TradeManagementStrategy : TradingScript
{
    /// <summary>
    /// Gets a value indicating whether the TMS is active.
    /// </summary>
    public bool IsActive => TmsScriptBase.IsActive;

    /// <summary>
    /// Null when the adapter is not a TMS adapter; IsActive, Start and Stop then throw.
    /// </summary>
    internal ITradeManagementStrategyScriptBase TmsScriptBase => ScriptBase as ITradeManagementStrategyScriptBase;

    /// <summary>
    /// Used to start the TMS.
    /// </summary>
    protected void Start()
    {
        // Does nothing while already active, so repeated Start calls are harmless.
        if (!TmsScriptBase.IsActive)
        {
            TmsScriptBase.Start();
        }
    }

    /// <summary>
    /// Used to stop the TMS on a timer or conditional basis.
    /// </summary>
    protected void Stop()
    {
        // Only stops an active TMS, so Stop can be called repeatedly.
        if (TmsScriptBase.IsActive)
        {
            TmsScriptBase.Stop();
        }
    }

    /// <summary>
    /// Called when an Order is filled.
    /// </summary>
    /// <param name="order">The Order as an IOrder object</param>
    [DoNotWrap]
    protected internal virtual void OnEntryOrder(IOrder order) { }

    /// <summary>
    /// Called when being removed from the chart
    /// </summary>
    [DoNotWrap]
    protected internal virtual void OnShutdown() { }
}
