/*
 * Base for scripts that build their own bars from tick, minute or daily data into the inherited
 * Bars series. The Symbol, IsETH and ContractSettings setters copy each value into Bars, so the
 * script and its series always agree. OnDataPoint receives incoming data, and AddBar or UpdateBar
 * store the results.
 */
using Prilarel.Scripts.Api.Models;
using Prilarel.Core;
using Prilarel.Core.Models;

namespace Prilarel.Scripts.Api.Bases;

public abstract class BarType : SymbolScript
{
    public Symbol Symbol
    {
        get;
        protected internal set
        {
            field = value;
            Bars.Symbol = value;
        }
    }

    public bool IsETH
    {
        get;
        protected internal set
        {
            field = value;
            Bars.IsETH = value;
        }
    }

    public ContractSettings ContractSettings
    {
        get;
        protected internal set
        {
            field = value;
            Bars.ContractSettings = value;
        }
    }

    public SourceDataType Source { get; init; }

    [DoNotWrap]
    protected internal abstract void OnDataPoint(Bar bar);

    protected BarType()
    {
        // Bars exists from construction, so the property setters above can write into it.
        Bars = new BarSeries(null, null);
    }

	[ForceWrap]
    protected internal void AddBar(Bar bar)
    {
        Bars[Bars.Count] = bar;
    }

	[ForceWrap]
    protected internal void UpdateBar(Bar bar)
    {
        Bars[Bars.Count - 1] = bar;
    }

    public enum SourceDataType
    {
        Tick,
        Minute,
        Daily,
    }

    /// <summary>
    /// Joins the parameter values with '/', so values 14 and 2.5 give "14/2.5".
    /// </summary>
    public virtual string InputParameterDisplayString => string.Join('/', this.GetParametersSafe().Values.Select(p => p.Value));
}
