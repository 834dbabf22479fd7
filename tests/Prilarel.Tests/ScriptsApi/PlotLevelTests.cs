/*
 * Checks that an indicator names each of its levels from the Plot attribute or, without one, from
 * the type name, and that a cloned PlotLevel can be recoloured without changing the original.
 */
using Prilarel.Scripts.Api.Attributes;
using Prilarel.Scripts.Api.Bases;
using Prilarel.Scripts.Api.Models;

namespace Prilarel.Tests.ScriptsApi;

public class PlotLevelTests
{
    [Fact]
    public void Levels_are_named_by_their_plot_attribute_or_else_their_type()
    {
        var indicator = new Levels();

        // Order() makes the check independent of discovery order; the expected list includes
        // Lower, left unset here, under the name PlotLevel.
        Assert.Equal(["Overbought", "PlotLevel"], indicator.Levels.Select(level => level.Name).Order());
    }

    [Fact]
    public void A_cloned_level_is_restyled_on_its_own()
    {
        var level = new PlotLevel("L", 70, Color.Red);

        var clone = level.Clone();
        clone.Color = Color.Blue;

        Assert.Equal(("L", 70.0, Color.Red, Color.Blue), (clone.Name, clone.Value, level.Color, clone.Color));
    }

    private class Levels : Indicator
    {
        [Plot("Overbought")]
        public PlotLevel Upper { get; set; } = new(70, Color.Red);

        public PlotLevel Lower { get; set; }
    }
}
