using Prilarel.Scripts.Api.Bases;
using Prilarel.Scripts.Api.Models;
using Python.Runtime;
using Prilarel.Scripts.Api;
using Prilarel.Core;
using Prilarel.Model.Shared;

namespace Prilarel.Python.Scripts.Api;

[GeneratorIgnore]
public abstract class PythonBarTypeBase:global::Prilarel.Scripts.Api.Bases.BarType
{
    protected object? _pythonScript = null;

    protected abstract object? GetPythonScript();

    /// <summary>
    /// Notify a new data point that will be processed by your algorithm.
    /// </summary>
    /// <param name="bar">The bar can be viewed with a bar or candle chart object type.</param>
    protected internal override void OnDataPoint(Bar bar)
    {
        // Python objects may only be touched while holding the GIL; the call is skipped when no
        // script is set.
        using (Py.GIL())
        {
            ((dynamic?)_pythonScript)?.on_data_point(bar);
        }
    }

    /// <summary>
    /// Public re-exposure of the base method so Python code can call it.
    /// </summary>
    public new void AddBar(Bar bar)
    {
        base.AddBar(bar);
    }

    public new void UpdateBar(Bar bar)
    {
        base.UpdateBar(bar);
    }

    public new BarSeries? GetBars(BarSeriesInfo barSeriesInfo)=>
        base.GetBars(barSeriesInfo);
}
