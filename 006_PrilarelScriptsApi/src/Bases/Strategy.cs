using System;
using Prilarel.Core;
using Prilarel.Scripts.Api.Enums;
using Prilarel.Scripts.Api.Interfaces;
using Prilarel.Scripts.Api.Interfaces.Orders;

namespace Prilarel.Scripts.Api.Bases;

/// <summary>
/// Represents the base classes for strategies for trading with Prilarel
/// </summary>
public abstract class Strategy : TradingScript, IChartObject, IStrategyOrderManager
{
    /// <summary>
    /// Gets or sets a value indicating whether the strategy is shown on the chart.
    /// </summary>
    public bool ShowOnChart { get; set; } = true;

    /// <summary>
    /// Gets or sets the z-position of the strategy on the chart.
    /// </summary>
    public ZType ZType { get; set; } = ZType.AboveChart;

    /// <summary>
    /// Set by the host after construction, so these are still null inside a constructor.
    /// </summary>
    public IChart Chart { get; internal set; } = null!;
    public IChartScale ChartScale { get; internal set; } = null!;

    private RunType? _runType;
    /// <summary>
    /// A value set through OverrideRunType wins; otherwise the order manager decides.
    /// </summary>
    public RunType RunType => _runType ?? OrderManager.RunType;
    internal void OverrideRunType(RunType runType)
    {
        _runType = runType;
    }

    /// <summary>
    /// Called on every new tick received
    /// </summary>
    [Obsolete("Is no longer called. Use OnBar instead.")]
    [DoNotWrap]
    protected internal virtual void OnTick() { }

    /// <summary>
    /// Called when the strategy shuts down.
    /// </summary>
    [DoNotWrap]
    protected internal virtual void OnShutdown() { }

    /// <summary>
    /// Called whenever the chart is rendered allowing the object to render any custom elements
    /// </summary>
    /// <param name="context">The drawing context</param>
    public virtual void OnRender(IDrawingContext context)
    {
    }

    /// <summary>
    /// Closes the position through the order manager. The comment is passed on unchanged and is
    /// empty by default.
    /// </summary>
    public void Flatten(string comment = "")
    {
        ((IStrategyOrderManager)OrderManager).Flatten(comment);
    }

    /// <summary>
    /// includeAttachedOrders decides whether attached orders are cancelled as well; both arguments
    /// go to the order manager unchanged.
    /// </summary>
    public void CancelPendingOrders(bool includeAttachedOrders, string comment = "")
    {
        ((IStrategyOrderManager)OrderManager).CancelPendingOrders(includeAttachedOrders, comment);
    }
}
