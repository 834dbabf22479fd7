/*
 * Describes a horizontal plot level: a value plus line appearance. Color, LineStyle, Thickness and
 * IsVisible all read and write the Stroke, so Stroke is the only store for appearance.
 */
using System.Text.Json.Serialization;
using Prilarel.Core.Enums;
using Prilarel.Scripts.Api.Interfaces;

namespace Prilarel.Scripts.Api.Models;

public sealed class PlotLevel : IPlot
{
    public double Value { get; set; }
    /// <summary>
    /// Replacing Stroke changes what this and the three properties below return.
    /// </summary>
    public Color Color
    {
        get => Stroke.Color;
        set => Stroke.Color = value;
    }
    public LineStyle LineStyle
    {
        get => Stroke.LineStyle;
        set => Stroke.LineStyle = value;
    }
    public int Thickness
    {
        get => Stroke.Thickness;
        set => Stroke.Thickness = value;
    }
    public bool IsVisible
    {
        get => Stroke.IsVisible;
        set => Stroke.IsVisible = value;
    }

    /// <summary>
    /// Not serialized; defaults to an empty string when the constructor sets no name.
    /// </summary>
    [JsonIgnore]
    public string Name { get; internal set; } = "";

    public Stroke Stroke { get; set; } = new();

    public PlotLevel(double value, Color color, LineStyle lineStyle = LineStyle.Solid, int thickness = 1)
    {
        Value = value;
        Color = color;
        LineStyle = lineStyle;
        Thickness = thickness;
    }

    public PlotLevel(string name, double value, Color color, LineStyle lineStyle = LineStyle.Solid, int thickness = 1, bool isVisible = true) : this(value, color, lineStyle, thickness)
    {
        Name = name;
        IsVisible = isVisible;
    }

    /// <summary>
    /// Keeps the given Stroke instance itself, so later changes to that stroke show up here.
    /// </summary>
    public PlotLevel(string name, double value, Stroke stroke)
    {
        Name = name;
        Value = value;
        Stroke = stroke;
    }

    public PlotLevel(double value, string color, LineStyle lineStyle = LineStyle.Solid, int thickness = 1)
    {
        Value = value;
        // Relies on a conversion from string to Color.
        Color = color;
        LineStyle = lineStyle;
        Thickness = thickness;
    }

    public PlotLevel Clone()
    {
        // The "with { }" copy gives the clone its own Stroke, so styling the clone leaves this
        // level unchanged.
        return new(Name, Value, Stroke with { });
    }
}
