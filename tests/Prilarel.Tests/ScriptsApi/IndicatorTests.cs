/*
 * Tests the indicator base through small indicators: bar-by-bar calculation that redoes only a
 * changed last bar, exceptions from each script entry point captured into Exception, child
 * indicators calculated when their parent reads them, and parameters, plots and metadata taken
 * from attributes. Faulty and Shaded are nested test indicators for failures and band shading.
 */
using Prilarel.Scripts.Api;
using Prilarel.Scripts.Api.Bases;
using Prilarel.Scripts.Api.Interfaces;
using Prilarel.Scripts.Api.Models;
using Color = Prilarel.Scripts.Api.Models.Color;

namespace Prilarel.Tests.ScriptsApi;

public class IndicatorTests
{
    [Fact]
    public void Calculates_bar_by_bar_and_redoes_a_changed_last_bar()
    {
        var bars = TestBars.Series(1, 3);
        var sma = new Sma();

        sma.Initialize(null, bars);
        sma.CalculateSafe();

        Assert.Same(bars.Close, sma.Input);
        // Period 2 over 1 and 3 gives 1 for the lone first bar and (1 + 3) / 2 = 2.
        Assert.Equal([1.0, 2.0], sma.Value);

        // Assigning at index Count appends a bar; its value 5 gives (3 + 5) / 2 = 4 at index 2.
        bars[bars.Count] = TestBars.Bar(2, 5);
        sma.CalculateUntillSafe(2);
        Assert.Equal([1.0, 2.0, 4.0], sma.Value);

        // A partial update replaces the last bar; only that bar is calculated again.
        bars[2] = TestBars.Bar(2, 7);
        // Replacing bar 2 with 7 changes its average to (3 + 7) / 2 = 5; Calculated shows index 2
        // run twice, while 0 and 1 are not redone.
        sma.CalculateSafe();
        Assert.Equal([1.0, 2.0, 5.0], sma.Value);
        Assert.Equal([0, 1, 2, 2], sma.Calculated);

        // An earlier index never rolls calculated history back.
        sma.CalculateUntillSafe(0);
        Assert.Equal([0, 1, 2, 2], sma.Calculated);
        Assert.Null(sma.Exception);
    }

    [Fact]
    public void A_failed_calculation_does_not_stop_later_ones()
    {
        var bars = TestBars.Series(1, 3);
        var sma = new Sma();
        sma.Initialize(null, bars);

        // A null input makes Calculate throw; the Safe call keeps the exception instead of
        // rethrowing it.
        sma.Input = null;
        sma.CalculateSafe();
        Assert.IsType<NullReferenceException>(sma.Exception);

        sma.Input = bars.Close;
        sma.CalculateSafe();
        Assert.Equal([1.0, 2.0], sma.Value);
    }

    [Fact]
    public void A_child_read_by_its_parent_is_calculated_on_demand()
    {
        var bars = TestBars.Series(2, 4, 6);
        var parent = new TwiceSma();

        parent.Initialize(null, bars);
        parent.CalculateSafe();

        // The child gets the parent's bars and close series and is calculated for every bar once
        // the parent reads it.
        Assert.Same(bars, parent.Child.Bars);
        Assert.Same(bars.Close, parent.Child.Input);
        Assert.Equal([0, 1, 2], parent.Child.Calculated);
        Assert.Equal([4.0, 6.0, 10.0], parent.Result);
        Assert.Equal([parent.Child], parent.Children);
    }

    [Fact]
    public void Reading_a_plot_calculates_its_indicator_up_to_that_index()
    {
        var sma = new Sma();
        sma.Initialize(null, TestBars.Series(1, 3, 5));

        // Reading index 1 calculates indices 0 and 1 only, not the third bar.
        Assert.Equal(2.0, sma.Value[1]);
        Assert.Equal([0, 1], sma.Calculated);
    }

    [Theory]
    [InlineData("Initialize")]
    [InlineData("Calculate")]
    [InlineData("Render")]
    [InlineData("YRange")]
    [InlineData("DisplayName")]
    [InlineData("Destroy")]
    public void An_exception_in_the_script_lands_in_Exception(string failIn)
    {
        // Faulty throws in exactly the one place named by FailIn, so each row leaves a single
        // exception.
        var script = new Faulty { FailIn = failIn };

        script.Initialize(null, TestBars.Series(1, 2));
        script.CalculateSafe();
        script.OnRenderSafe(null);
        var range = script.GetYRangeSafe();
        var name = script.SafeDisplayName;
        script.Dispose();

        // The script still counts as initialized even when Initialize threw.
        Assert.True(script.IsInitialized);
        Assert.True(script.HasErrored);
        Assert.Equal(failIn, script.Exception.Message);
        // A failed GetYRange gives NaN as min, and a failed DisplayName falls back to an empty
        // name.
        Assert.Equal(failIn == "YRange", double.IsNaN(range.min));
        Assert.Equal(failIn == "DisplayName" ? "" : "F", name);
    }

    [Fact]
    public void Parameters_plots_and_metadata_come_from_the_attributes()
    {
        var sma = new Sma { Period = 5 };

        Assert.Equal(["Input", "Period"], sma.Parameters.Keys.Order());
        // Parameters still reports 2 after the object initializer set Period to 5; only the
        // optimization call below sees 5.
        Assert.Equal(2, sma.Parameters["Period"].Value);
        Assert.Equal(nameof(Sma.Period), sma.Parameters["Period"].Property.Name);
        // Optimization starts from parameters read afresh from the instance.
        Assert.Equal(5, sma.GetOptimizationParameters(new OptimizationParameters())["Period"].Value);
        Assert.Equal([nameof(Sma.Input)], sma.InputSeries.Select(p => p.Name));

        Assert.Equal("Average", sma.Value.Name);
        Assert.Same(sma, sma.Value.Owner);
        Assert.Equal([sma.Value], sma.Plots);

        var parent = new TwiceSma();
        Assert.Equal("Result", parent.Result.Name);
        Assert.Equal(("TwiceSma", "TS", typeof(TwiceSma).FullName), (parent.Name, parent.ShortName, parent.Metadata.Type));
        Assert.Equal("TS", parent.DisplayName);
        // Resource ids fall within 3000 to 9999, and the static lookup gives the same id for the
        // type.
        Assert.InRange(parent.Metadata.ResourceId, 3000, 9999);
        Assert.Equal(parent.Metadata.ResourceId, Metadata.GetResourceId(typeof(TwiceSma)));
    }

    /// <summary>
    /// Only series of double count as input series; series of int or bool do not.
    /// </summary>
    [Theory]
    [InlineData(typeof(ISeries<double>), true)]
    [InlineData(typeof(DataSeries), true)]
    [InlineData(typeof(PlotSeries), true)]
    [InlineData(typeof(ISeries<int>), false)]
    [InlineData(typeof(Series<bool>), false)]
    [InlineData(typeof(double), false)]
    public void Input_series_are_double_series(Type type, bool expected)
        => Assert.Equal(expected, Script.IsInputSeries(type));

    [Fact]
    public void Shading_applies_opacity_to_given_fills_and_keeps_missing_ones_null()
    {
        var shaded = new Shaded();
        shaded.Initialize(null, TestBars.Series(1));

        var shading = Assert.Single(shaded.BandShadings);
        Assert.Equal(Color.New(Color.Red, 0.5f), shading.FirstColor);
        // Opacity 0.5 of 255 is 127.5, and the expected alpha of 127 shows it is truncated.
        Assert.Equal(127, shading.FirstColor.Value.A);
        Assert.Null(shading.SecondColor);
    }

    private class Faulty : Indicator
    {
        public string FailIn { get; init; }

        public override string DisplayName => Fail("DisplayName") ?? "F";

        /// <summary>
        /// Throws when place equals FailIn and otherwise returns null, so members can use it as a
        /// plain expression.
        /// </summary>
        private string Fail(string place) => place == FailIn ? throw new InvalidOperationException(place) : null;

        protected internal override void Initialize() => Fail("Initialize");

        /// <summary>
        /// Fails only while calculating index 1; other indices pass an empty place that no row
        /// uses.
        /// </summary>
        protected internal override void Calculate(int index) => Fail(index == 1 ? "Calculate" : "");

        public override void OnRender(IDrawingContext context) => Fail("Render");

        public override (double min, double max) GetYRange() => Fail("YRange") is null ? (0, 1) : default;

        protected internal override void OnDestroy() => Fail("Destroy");
    }

    private class Shaded : Indicator
    {
        public PlotSeries Upper { get; set; }
        public PlotSeries Lower { get; set; }

        protected internal override void Initialize() => ShadeBetween(Upper, Lower, Color.Red, null, 0.5f);
    }
}
