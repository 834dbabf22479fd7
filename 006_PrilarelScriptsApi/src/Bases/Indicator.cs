using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Prilarel.Core;
using Prilarel.Core.Enums;
using Prilarel.Scripts.Api.Attributes;
using Prilarel.Scripts.Api.Enums;
using Prilarel.Scripts.Api.Interfaces;
using Prilarel.Scripts.Api.Models;

namespace Prilarel.Scripts.Api.Bases;

/// <summary>
/// Represents the base class for creating custom indicators.
/// </summary>
/// <remarks>
/// This class serves as the foundation for developing technical indicators such as RSI, MACD, or other custom metrics.
/// Derive from this class to implement specific indicator logic and visualization.
/// </remarks>
public abstract class Indicator : SymbolScript, IIndicator
{
    #region Properties

    /// <summary>
    /// Gets a value indicating whether the indicator should be displayed on the chart.
    /// </summary>
    /// <remarks>
    /// Set to <c>true</c> to allow the indicator to be visible on the chart;
    /// otherwise, <c>false</c> to keep it hidden. This is useful for toggling indicator visibility dynamically.
    /// </remarks>
    public bool ShowOnChart { get; set; } = true;
    
    /// <summary>
    /// Gets the display name of the indicator.
    /// </summary>
    /// <remarks>
    /// The display name is shown in UI elements such as chart legends and labels.
    /// The default value is <see cref="IScript.ShortName"/>.
    /// </remarks>
    public virtual string DisplayName => ShortName;
    
    /// <summary>
    /// Gets or sets the Z-order of the indicator.
    /// </summary>
    /// <remarks>
    /// Determines the vertical stacking order of the indicator.
    /// Higher values are rendered above lower values.
    /// </remarks>
    public ZType ZType { get; set; } = ZType.AboveChart;
    
    /// <summary>
    /// Gets a value indicating whether the indicator is rendered as an overlay.
    /// </summary>
    /// <remarks>
    /// <para>
    ///   An overlay indicator does not introduce a new panel and instead draws its output directly
    ///   onto an existing chart panel. Examples include moving averages, Bollinger Bands,
    ///   SuperTrend and other price-based indicators.
    /// </para>
    /// <para>
    ///   If the value is <see langword="false" />, the indicator is rendered in its own chart area
    ///   — similar to oscillators like RSI, MACD or Stochastics.
    /// </para>
    /// </remarks>
    public bool IsOverlay { get; init; }

    /// <summary>
    /// Gets a value indicating whether the indicator values are percentages.
    /// </summary>
    public bool IsPercentage { get; init; }
    
    /// <summary>
    /// Gets or sets a value indicating whether the indicator should automatically adjust its scale
    /// when the Y-axis range changes.
    /// </summary>
    /// <remarks>
    /// If set to <see langword="true" />, the scaling of rendered values will be updated automatically
    /// to fit the visible data range. This prevents clipping and ensures the indicator remains within
    /// the visible chart area at all times.
    /// </remarks>
    public bool AutoRescale { get; set; }

    /// <summary>
    /// Determines whether the background of the chart panel should be updated
    /// to match the indicator's <see cref="BackgroundColor"/> output.
    /// </summary>
    /// <remarks>
    /// When enabled, the system (or <see cref="OnRender"/> logic, if overridden) should update
    /// the panel background dynamically to reflect changes in the indicator's background color,
    /// enabling visual context aids such as background-shaded trend regimes or signal periods.
    /// </remarks>
    public bool ApplyBackgroundColorToAllPanels { get; set; }

    /// <summary>
    /// Gets the pixel precision used when drawing Y-axis scale labels.
    /// </summary>
    public int? ScalePrecision { get; init; }
    
    /// <summary>
    /// Gets or sets the minimum top margin on the y-axis, as a fraction of the total height.
    /// </summary>
    public double? YAxisTopMarginMin { get; set; }
    
    /// <summary>
    /// Gets or sets the minimum bottom margin on the y-axis, as a fraction of the total height.
    /// </summary>
    public double? YAxisBottomMarginMin { get; set; }

    /// <summary>
    /// Gets the collection of plot series for rendering data on the chart.
    /// </summary>
    /// <remarks>
    /// This property returns an enumerable collection of <see cref="PlotSeries"/> objects.
    /// Each plot series represents a dataset to be visualized, such as trend lines, bars, 
    /// or other technical indicators. This collection is live, as it directly 
    /// references the underlying <see cref="PlotSeries"/> objects, ensuring that any 
    /// updates to the properties of these objects are immediately reflected in the collection.<br/>
    /// </remarks>
    public IReadOnlyList<PlotSeries> Plots {get; [param: AllowNull]private set;}
    
    /// <summary>
    /// Gets the collection of plot levels for rendering data on the chart.
    /// </summary>
    /// <remarks>
    /// Represents plots like horizontal and vertical lines. Each object represents a dataset to be visualized.
    /// This collection is live, as it directly 
    /// references the underlying <see cref="PlotLevel"/> objects, ensuring that any 
    /// updates to the properties of these objects are immediately reflected in the collection.<br/>
    /// </remarks>
    public IReadOnlyList<PlotLevel> Levels { get; [param: AllowNull]private set; }
    
    /// <summary>
    /// Gets the owning <see cref="IChart" /> the indicator is applied to.
    /// </summary>
    /// <remarks>
    /// The value is <see langword="null" /> if the indicator is currently not attached to a chart
    /// (e.g. when simulating with some specified bars).
    /// </remarks>
    public IChart Chart { get; [param: AllowNull]internal set; }
    
    /// <summary>
    /// Gets the <see cref="IChartScale"/> associated with the chart area in which the indicator is displayed.
    /// </summary>
    /// <remarks>
    /// The <see cref="IChartScale"/> provides access to the scale settings of the chart, allowing retrieval
    /// of current scale values or making adjustments to the displayed range.
    /// </remarks>
    public IChartScale ChartScale { get; [param: AllowNull]internal set; }
    
    /// <summary>
    /// Gets the symbol for which indicator calculates.
    /// </summary>
    public ISymbol Symbol => Bars.Symbol!;
    
    /// <summary>
    /// Specifies the background color for a chart element at each index.
    /// If the value is <see langword="null" />, the default background is used.
    /// </summary>
    public Series<Color?> BackgroundColor { get; }
    
    #endregion

    /// <summary>
    /// Runs inside the base constructor, after derived property initializers but before derived
    /// constructor bodies. Plot or level instances assigned later in a derived constructor body are
    /// not given an Owner or Name here.
    /// </summary>
    protected Indicator()
    {
        BackgroundColor = new Series<Color?> { Owner = this };
        SetPlotsAndLevelsProperties();
    }
    
    /// <summary>
    /// Calculates through the last available bar.
    /// </summary>
    [GeneratorIgnore]
    public void Calculate() => this.CalculateUntillSafe(Bars.Count - 1);

    internal bool IsCalculating { get; set; }
    
    /// <summary>
    /// Calculates incrementally from the bar after the last calculated one. The last calculated bar
    /// is redone first if its data changed. With no bars, the index clamps to -1 and the method
    /// returns before any calculation. A request for a bar before the last calculated one is
    /// ignored, so calculated history is never rolled back.
    /// </summary>
    public void CalculateUntill(int lastBarIndex)
    {
        lastBarIndex = Math.Min(lastBarIndex, Bars.Count - 1);

        // skip calculations when this is called from within the indicator
        if (IsCalculating || lastBarIndex < Math.Max(0, _lastBarState.BarIndex))
            return;

        // Guards against re-entry while indicator code itself triggers a calculation.
        IsCalculating = true;

        try
        {
            // calculate for all available bars up until and including provided index
            var lastBarState = new BarState(lastBarIndex, Bars[lastBarIndex]);
            
            // This is -1 on the first run, so the state check is skipped and the loop starts at
            // bar 0.
            var startIndex = _lastBarState.BarIndex;

            // recalculate the last calculated bar if it isn't the same state,
            // e.g. during partial bar updates
            if (startIndex >= 0 && !_lastBarState.Equals(new BarState(startIndex, Bars[startIndex])))
            {
                Calculate(startIndex);
                // The loop below overwrites this when there are newer bars. Otherwise it marks the
                // target bar as done so the final check does not repeat the calculation.
                _lastBarState = lastBarState;
            }
            
            // calculate for remaining bars
            for (int i = startIndex + 1; i <= lastBarIndex; i++)
            {
                Calculate(i);
                _lastBarState = new BarState(i, Bars[i]);
            }

            // recalculate after setting the last bar state in case it changed during calculation
            if (!_lastBarState.Equals(lastBarState))
            {
                // If the target bar changed while being calculated, it is calculated once more.
                // The stored state is the snapshot taken before calculating, so a later call still
                // sees the newer bar as changed and recalculates it.
                Calculate(lastBarState.BarIndex);
                _lastBarState = lastBarState;
            }
        }
        catch (Exception)
        {
            // Pauses an attached debugger at the failure. The bare throw keeps the original stack
            // trace.
            Debugger.Break();
            throw;
        }
        finally
        {
            IsCalculating = false;
        }
    }
    
    /// <summary>
    /// Index -1 with no bar means nothing has been calculated yet.
    /// </summary>
    private BarState _lastBarState = new (-1, null);
    private readonly List<BandShading> _bandShadings = [];
    internal IReadOnlyCollection<BandShading> BandShadings => _bandShadings;
    
    /// <summary>
    /// Each call adds another shading entry, and the shown code never removes entries. Calling this
    /// per bar would grow the list every time.
    /// </summary>
    [ForceWrap]
    protected virtual void ShadeBetween(
        PlotSeries series1, 
        PlotSeries series2,
        Color? fill1, 
        Color? fill2,
        float opacity = 1)
        => AddBandShading(series1, series2, fill1, fill2, opacity);

    [EditorBrowsable(EditorBrowsableState.Never)]
    [GeneratorIgnore]
    protected virtual void ShadeBetween(
        PlotSeries series,
        double value,
        Color? fill1 = null, 
        Color? fill2 = null,
        float opacity = 1)
        => AddBandShading(series, value, fill1, fill2, opacity);

    /// <summary>
    /// A constant band has a single fill; the second colour is always null.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [GeneratorIgnore]
    protected virtual void ShadeBetween(
        double value1,
        double value2,
        Color? fill,
        float opacity = 1)
        => AddBandShading(value1, value2, fill, null, opacity);

    /// <summary>
    /// Sources are either PlotSeries instances or boxed doubles, depending on the overload. Opacity
    /// is applied to each non-null fill; a null fill stays null.
    /// </summary>
    private void AddBandShading(object firstSource, 
        object secondSource, 
        Color? firstColor, 
        Color? secondColor, 
        float opacity = 1)
        => _bandShadings.Add(new BandShading(
            firstSource, 
            secondSource, 
            firstColor != null
                ? Color.New(firstColor.Value, opacity) 
                : (Color?)null,
            secondColor != null
                ? Color.New(secondColor.Value, opacity) 
                : (Color?)null));
    
    [GeneratorIgnore]
    public record BandShading(
        object FirstSource,
        object SecondSource,
        Color? FirstColor,
        Color? SecondColor);

    /// <summary>
    /// Called to fill a watchlist cell for this indicator. The default leaves the cell unchanged.
    /// </summary>
    public virtual void ConfigureWatchlistCell(WatchlistCellValue cellValue) { }
    
    /// <summary>
    /// A record so that Equals compares index and bar by value.
    /// </summary>
    private record BarState(int BarIndex, Bar? Bar);
    
    [DoNotWrap]
    protected internal virtual void Calculate(int index) { }
    
    [DoNotWrap]
    public virtual void OnRender(IDrawingContext context) { }

    /// <summary>
    /// Returns the provisional y-range for the panel (autoscale baseline). Correct or expand to include
    /// bounds if needed.
    /// </summary>
    /// <remarks>
    /// This method is called by the chart engine before rendering to determine the initial visible range
    /// for the panel's vertical axis. The returned tuple should represent the minimum and maximum values that
    /// need to be rendered, including both plotted data and visible drawn objects such as lines, shapes, or overlays.<br/><br/>
    /// If the indicator draws anything that extends beyond the data range — such as horizontal zones,
    /// support/resistance lines, or price channels — this method should return bounds that encompass those elements
    /// using NaN for undefined values.<br/>
    /// A return value of (<see cref="double.NaN"/>, <see cref="double.NaN"/>) tells the chart engine to fully invoke internal autoscaling calculations,
    /// otherwise the returned range will be used as a baseline before standard corrections (added margins for instance).
    /// </remarks>
    /// <returns>
    /// A tuple <c>(min, max)</c> representing the lowest and highest relevant values for the panel’s vertical bounds.
    /// </returns>
    public virtual (double min, double max) GetYRange() => (double.NaN, double.NaN);
    
    /// <summary>
    /// Only public, writable properties are scanned. Plots and Levels keep getter delegates, not
    /// instances, so replacing a property value later is picked up. Their order follows what
    /// GetProperties returns, which reflection does not guarantee.
    /// </summary>
    protected void SetPlotsAndLevelsProperties()
    {
        var properties = GetType().GetProperties().Where(p => p.CanWrite).ToArray();
        var plotLevelGetters = new List<Func<Indicator, PlotLevel>>();
        var plotSeriesGetters = new List<Func<Indicator, PlotSeries>>();
        
        foreach (var propertyInfo in properties)
        {
            if (typeof(PlotSeries).IsAssignableFrom(propertyInfo.PropertyType))
            {
                SetPlotSeries(propertyInfo, plotSeriesGetters);
            }
            if (typeof(PlotLevel).IsAssignableFrom(propertyInfo.PropertyType))
            {
                SetPlotLevel(propertyInfo, plotLevelGetters);
            }
        }
        
        Plots = plotSeriesGetters.AsSeries().Select(getter => getter(this));
        Levels = plotLevelGetters.AsSeries().Select(getter => getter(this));
    }

    /// <summary>
    /// An existing Name is kept. Otherwise the PlotAttribute name is used, then the property name.
    /// </summary>
    private void SetPlotSeries(PropertyInfo propertyInfo, List<Func<Indicator, PlotSeries>> plotSeriesGetters)
    {
        var type = propertyInfo.PropertyType;
        var plotSeries = propertyInfo.GetValue(this) as PlotSeries;
        var plotAttribute = propertyInfo.GetCustomAttribute<PlotAttribute>();

        // If the instance cannot be created, the property stays null but its getter is still
        // registered, so Plots can yield null for it.
        if (plotSeries == null && type.TryCreateInstance(out plotSeries))
        {
            propertyInfo.SetValue(this, plotSeries);
        }

        if (plotSeries != null)
        {
            plotSeries.Owner = this;
            plotSeries.Name ??= plotAttribute?.Name ?? propertyInfo.Name;
        }
        
        if (propertyInfo.TryGetGetterDelegate(out Func<Indicator, PlotSeries>? getter))
        {
            plotSeriesGetters.Add(getter);
        }
    }

    /// <summary>
    /// Unlike plot series, an unnamed level falls back to the property's type name. Several unnamed
    /// levels of one type therefore share a name unless PlotAttribute supplies one.
    /// </summary>
    private void SetPlotLevel(PropertyInfo propertyInfo, List<Func<Indicator, PlotLevel>> plotLevelGetters)
    {
        var type = propertyInfo.PropertyType;
        var instance = propertyInfo.GetValue(this);
        var plotAttribute = propertyInfo.GetCustomAttribute<PlotAttribute>();

        // create plot and store it on the property if the property is null
        // this is done so that users may simply define plot level properties without having to initialize them
        if (instance is not PlotLevel plotLevel)
        {
            // Default level is at 0, solid steel-gray, width 1.
            plotLevel = new PlotLevel(0, Color.SteelGray, LineStyle.Solid, 1);
            propertyInfo.SetValue(this, plotLevel);
        }

        // A level's name starts empty rather than null.
        if (string.IsNullOrEmpty(plotLevel.Name))
        {
            plotLevel.Name = plotAttribute?.Name ?? type.Name;
        }

        if (propertyInfo.TryGetGetterDelegate(out Func<Indicator, PlotLevel>? getter))
        {
            plotLevelGetters.Add(getter);
        }
    }
}
