/*
 * Forwards each strategy lifecycle hook to a Python script object. Every override runs the base
 * hook first and then calls the matching snake_case Python method while holding the interpreter's
 * GIL. _pythonScript stays null here, so every forward is a no-op until a subclass assigns it.
 * OnDestroy releases the script and clears the field, so any later forwarding does nothing.
 */
using Python.Runtime;
using Prilarel.Core;
using Prilarel.Scripts.Api.Bases;

namespace Prilarel.Python.Scripts.Api;

[GeneratorIgnore]
public abstract class PythonStrategyBase : Strategy
{
    /// <summary>
    /// Python-side script instance; every hook checks it for null with ?. before calling it.
    /// </summary>
    protected dynamic? _pythonScript;
    protected abstract dynamic? GetPythonScript();
    /// <summary>
    /// Re-exposes the inherited IsDummy value as public.
    /// </summary>
    public new bool IsDummy => base.IsDummy;

    protected internal override void Initialize()
    {
        base.Initialize();

        // Calls into Python objects from .NET must hold the GIL; the using block releases it even
        // if the script throws.
        using (Py.GIL())
        {
            _pythonScript?.initialize();
        }
    }
    protected internal override void OnTick()
    {
        base.OnTick();

        using (Py.GIL())
        {
            _pythonScript?.on_tick();
        }
    }
    protected internal override void OnBar(int index)
    {
        base.OnBar(index);

        using (Py.GIL())
        {
            _pythonScript?.on_bar(index);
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
    protected internal override void OnPositionUpdate()
    {
        base.OnPositionUpdate();

        using (Py.GIL())
        {
            _pythonScript?.on_position_update();
        }
    }

    protected internal override void OnOrderFillUpdate(global::Prilarel.Scripts.Api.Interfaces.Orders.IOrder order)
    {
        base.OnOrderFillUpdate(order);

        using (Py.GIL())
        {
            // On every fill, the .NET order is wrapped in the Python IOrder class through its
            // _existing argument, so the script gets a Python-side object rather than the raw .NET
            // one.
            dynamic? orderModule = Py.Import("tbapi.api.interfaces.orders.iorder");
            dynamic? pyOrder = orderModule.IOrder(_existing: order);

            _pythonScript?.on_order_fill_update(pyOrder);
        }
    }

    protected internal override void OnOrderUpdate(global::Prilarel.Scripts.Api.Interfaces.Orders.IOrder order)
    {
        base.OnOrderUpdate(order);

        using (Py.GIL())
        {
            dynamic? orderModule = Py.Import("tbapi.api.interfaces.orders.iorder");
            dynamic? pyOrder = orderModule.IOrder(_existing: order);

            _pythonScript?.on_order_update(pyOrder);
        }
    }

    protected internal override void OnShutdown()
    {
        base.OnShutdown();

        // Returns early when there is no script, so the GIL is not taken for nothing.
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

        if (_pythonScript is null)
            return;

        using (Py.GIL())
        {
            // on_destroy must run before Dispose; clearing the field afterwards turns later hook
            // calls into no-ops.
            _pythonScript?.on_destroy();

            (_pythonScript as IDisposable)?.Dispose();
            _pythonScript = null;
        }
    }

    /// <summary>
    /// The new keyword exposes the inherited GetBars as public under the same signature.
    /// </summary>
    public new global::Prilarel.Scripts.Api.Models.BarSeries GetBars(global::Prilarel.Scripts.Api.Models.BarSeriesInfo barSeriesInfo) => base.GetBars(barSeriesInfo);
}
