/*
 * Forwards trade-management hooks to a Python script object, running each base hook first and then
 * the matching Python method under the GIL. Unlike the strategy bridge, orders are passed to the
 * script as the raw .NET IOrder, with no Python wrapper.
 */
using Python.Runtime;
using Prilarel.Core;
using Prilarel.Scripts.Api.Bases;

namespace Prilarel.Python.Scripts.Api;

[GeneratorIgnore]
public abstract class PythonTmsBase : TradeManagementStrategy
{
    protected dynamic? _pythonScript;
    protected abstract dynamic? GetPythonScript();

    protected internal override void Initialize()
    {
        base.Initialize();

        using (Py.GIL())
        {
            _pythonScript?.initialize();
        }
    }

    protected internal override void OnBarUpdate()
    {
        base.OnBarUpdate();

        using (Py.GIL())
        {
            _pythonScript?.on_bar_update();
        }
    }

    protected internal override void OnEntryOrder(global::Prilarel.Scripts.Api.Interfaces.Orders.IOrder order)
    {
        base.OnEntryOrder(order);

        using (Py.GIL())
        {
            // The script receives the .NET order object directly, so it works with its .NET
            // members.
            _pythonScript?.on_entry_order(order);
        }
    }
    protected internal override void OnOrderUpdate(global::Prilarel.Scripts.Api.Interfaces.Orders.IOrder order)
    {
        base.OnOrderUpdate(order);

        using (Py.GIL())
        {
            _pythonScript?.on_order_update(order);
        }
    }

    protected internal override void OnShutdown()
    {
        base.OnShutdown();

        if (_pythonScript is null)
            return;

        using (Py.GIL())
        {
            _pythonScript?.on_shutdown();
        }
    }

    protected internal override void OnDestroy()
    {
        base.OnDestroy();

        // With no script there is nothing to notify or release, so the GIL is skipped.
        if (_pythonScript is null)
            return;

        using (Py.GIL())
        {
            _pythonScript?.on_destroy();

            (_pythonScript as IDisposable)?.Dispose();
            // Clearing the field after Dispose makes any later forwarded hook do nothing.
            _pythonScript = null;
        }
    }

    /// <summary>
    /// Makes the inherited GetBars public under the same signature.
    /// </summary>
    public new global::Prilarel.Scripts.Api.Models.BarSeries GetBars(global::Prilarel.Scripts.Api.Models.BarSeriesInfo barSeriesInfo) => base.GetBars(barSeriesInfo);
}
