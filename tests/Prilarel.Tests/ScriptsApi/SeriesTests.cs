/*
 * Pins down Series indexing: reads past the end return the default without growing, writes past
 * the end pad with it, and negative indexes throw. DataSeries defaults to NaN; PlotSeries records
 * the lowest index written since a reset, keeps per-index colours that default to its current
 * colour, and clones into an independent copy. BarSeries appends when written at Count and raises
 * BarUpdated.
 */
using Prilarel.Scripts.Api;
using Prilarel.Scripts.Api.Models;

namespace Prilarel.Tests.ScriptsApi;

public class SeriesTests
{
    [Fact]
    public void Series_reads_past_the_end_without_growing_and_pads_writes_with_its_default()
    {
        // The constructor argument is the default, so writing index 1 pads index 0 with -1.
        var series = new Series<int>(-1) { [1] = 7 };

        // Reading index 9 returns -1, yet the next check shows the length still 2.
        Assert.Equal(-1, series[9]);
        Assert.Equal([-1, 7], series);

        series[4] = 3;
        Assert.Equal([-1, 7, -1, -1, 3], series);
    }

    [Fact]
    public void DataSeries_defaults_to_NaN()
    {
        var series = new DataSeries { [2] = 1 };

        Assert.Equal([double.NaN, double.NaN, 1], series);
        Assert.True(double.IsNaN(series[5]));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Negative_indexes_throw(bool write)
    {
        var series = new DataSeries();

        Assert.Throws<ArgumentOutOfRangeException>(() =>
        {
            if (write) series[-1] = 1;
            else _ = series[-1];
        });
    }

    [Fact]
    public void PlotSeries_tracks_the_lowest_write_since_a_reset()
    {
        var plot = new PlotSeries { [5] = 1 };

        // After the reset it reads 5, the only index written so far; the writes at 3 and 8 leave
        // the lower one.
        plot.ResetFurthestUpdateIndex();
        Assert.Equal(5, plot.FurthestUpdateIndex);

        plot[3] = 2;
        plot[8] = 3;
        Assert.Equal(3, plot.FurthestUpdateIndex);
        // Writing index 8 grows the count to 9, while index 4, padded by the first write, stays
        // NaN.
        Assert.Equal(9, plot.Count);
        Assert.True(double.IsNaN(plot[4]));
    }

    [Fact]
    public void Plot_colors_default_to_the_current_plot_color()
    {
        var plot = new PlotSeries(Color.Red);
        // Index 0 is padded with Red, the colour current at this write, and keeps it after Color
        // changes.
        plot.Colors[1] = Color.Blue;

        plot.Color = Color.Yellow;

        // The gap filled at write time keeps the colour of that moment.
        Assert.Equal([Color.Red, Color.Blue], plot.Colors);
        // Index 7 lies past the end, so it reads the colour current now.
        Assert.Equal(Color.Yellow, plot.Colors[7]);
    }

    [Fact]
    public void A_cloned_plot_keeps_its_values_and_is_restyled_on_its_own()
    {
        var plot = new PlotSeries("P", Color.Red) { [0] = 1, [1] = 2 };
        plot.Colors[1] = Color.Blue;
        plot.IsLineBreak[1] = true;

        var clone = plot.Clone();
        clone.Color = Color.Yellow;
        // Changing the clone's value leaves the original's values untouched.
        clone[1] = 5;

        Assert.Equal(Color.Red, plot.Color);
        Assert.Equal([1.0, 2.0], plot);
        Assert.Equal([1.0, 5.0], clone);
        Assert.Equal([Color.Red, Color.Blue], clone.Colors);
        Assert.Equal([false, true], clone.IsLineBreak);
        // Each copy has its own PriceMarker.
        Assert.NotSame(plot.PriceMarker, clone.PriceMarker);
    }

    [Fact]
    public void BarSeries_appends_raises_BarUpdated_and_exposes_price_series()
    {
        var bars = TestBars.Series(1, 2);
        var updated = new List<Bar>();
        bars.BarUpdated += e => updated.Add(e.Bar);

        // Writing at Count appends a bar; writing at index 2 then replaces it, and both raise
        // BarUpdated.
        bars[bars.Count] = TestBars.Bar(2, 3);
        bars[2] = TestBars.Bar(2, 4);

        Assert.Equal([TestBars.Bar(2, 3), TestBars.Bar(2, 4)], updated);
        Assert.Equal([1.0, 2.0, 4.0], bars.Close);
        // Close reads past the end as NaN, like a DataSeries.
        Assert.True(double.IsNaN(bars.Close[3]));
        Assert.Equal(TestBars.Start.AddMinutes(2), bars[2].EndTime);
    }
}
