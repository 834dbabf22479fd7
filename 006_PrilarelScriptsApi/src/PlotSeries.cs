using System.Text.Json.Serialization;
using Prilarel.Core.Enums;
using Prilarel.Scripts.Api.Interfaces;
using Prilarel.Scripts.Api.Models;

namespace Prilarel.Scripts.Api
{
    /// <inheritdoc cref="ISeries{TDataType}"/>
    /// <inheritdoc cref="IPlot"/>
    public class PlotSeries : DataSeries, IPlot
    {
        /// <summary>
        /// The name of the <see cref="PlotSeries"/>.
        /// </summary>
        [JsonIgnore]
        public string? Name { get; internal set; } = null;

        /// <summary>
        /// Specifies the visual style of what will be plotted.
        /// </summary>
        public PlotStyle PlotStyle { get; set; } = PlotStyle.Line;

        /// <inheritdoc cref="Models.Stroke"/>
        public Stroke Stroke { get; set; } = new()
        {
            Color = Color.Green,
            Thickness = 1,
            LineStyle = LineStyle.Solid
        };

        /// <inheritdoc cref="Models.Color"/>
        public Color Color
        {
            // Color, LineStyle, Thickness and IsVisible all forward to Stroke. Assigning a new
            // Stroke replaces all four at once, and plots sharing one Stroke instance share these
            // settings.
            get => Stroke.Color;
            set => Stroke.Color = value;
        }

        /// <inheritdoc cref="Core.Enums.LineStyle"/>
        public LineStyle LineStyle
        {
            get => Stroke.LineStyle;
            set => Stroke.LineStyle = value;
        }

        /// <summary>
        /// The <see cref="int">thickness</see> (in pixels) of boxes, lines, dots and ticks
        /// </summary>
        public int Thickness
        {
            get => Stroke.Thickness;
            set => Stroke.Thickness = value;
        }

        /// <summary>
        /// The visibility of boxes, lines, dots and ticks
        /// </summary>
        public bool IsVisible
        {
            get => Stroke.IsVisible;
            set => Stroke.IsVisible = value;
        }

        /// <summary>
        /// Each index has a different <see cref="Color"/> rather than a <see cref="Models.Color">color</see>
        /// </summary>
        public ColorSeries Colors { get; }

        /// <summary>
        /// Tracks the lowest index to update for efficient recalculations.
        /// </summary>
        protected internal int FurthestUpdateIndex { get; protected set; }

        /// <summary>
        /// Specifies when the line stops being continous according to a boolean <see cref="Series{Boolean}"/> of the same size (0 = false, 1 = true)
        /// </summary>
        public Series<bool> IsLineBreak { get; } = [];

        /// <summary>
        /// The <see cref="Models.PriceMarker"/> at the last y axis value.
        /// </summary>
        public PriceMarker PriceMarker { get; init; } = new PriceMarker();

        /// <inheritdoc cref="IPlot.IsEditorBrowsable"/>
        public bool IsEditorBrowsable { get; set; } = true;

        /// <inheritdoc cref="IPlot.IsColorEditorBrowsable"/>
        public bool IsColorEditorBrowsable { get; set; } = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="PlotSeries"/> class.
        /// </summary>
        public PlotSeries()
        {
            // Colors takes its default from this plot, so it is built here. Every other
            // constructor chains to this one.
            Colors = new(this);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PlotSeries"/> class.
        /// </summary>
        /// <param name="color">Color to plot with.</param>
        public PlotSeries(Color color) : this()
        {
            // Runs after the Stroke initializer, so it overwrites the initial green.
            Color = color;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PlotSeries"/> class.
        /// </summary>
        /// <param name="color">Color to plot with.</param>
        /// <param name="lineStyle">Line style to plot with.</param>
        /// <param name="thickness">Thickness to plot with.</param>
        public PlotSeries(Color color, LineStyle lineStyle = LineStyle.Solid, int thickness = 1) : this(color)
        {
            // Set after this(color) so these values replace the initializer defaults of Solid and
            // 1.
            LineStyle = lineStyle;
            Thickness = thickness;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PlotSeries"/> class.
        /// </summary>
        /// <param name="stroke">The stroke that defines the drawing style of the plot</param>
        /// <param name="plotStyle">Style to plot with.</param>
        public PlotSeries(Stroke stroke, PlotStyle plotStyle = PlotStyle.Line) : this()
        {
            // Keeps the caller's Stroke instance rather than a copy, so later edits through either
            // reference affect both.
            Stroke = stroke;
            PlotStyle = plotStyle;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PlotSeries"/> class.
        /// </summary>
        /// <param name="color">Color to plot with.</param>
        /// <param name="plotStyle">Style to plot with.</param>
        /// <param name="thickness">Thickness to plot with.</param>
        public PlotSeries(Color color, PlotStyle plotStyle = PlotStyle.Line, int thickness = 1) : this(color)
        {
            PlotStyle = plotStyle;
            Thickness = thickness;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PlotSeries"/> class.
        /// </summary>
        /// <param name="name">Name of the plot.</param>
        /// <param name="color">Color to plot with.</param>
        /// <param name="plotStyle">Style to plot with.</param>
        /// <param name="lineStyle">Line style to plot with.</param>
        /// <param name="thickness">Thickness to plot with.</param>
        /// <param name="isVisible">Visibility of the plot.</param>
        public PlotSeries(
            string name,
            Color color,
            PlotStyle plotStyle = PlotStyle.Line,
            LineStyle lineStyle = LineStyle.Solid,
            int thickness = 1,
            bool isVisible = true)
            : this(color, plotStyle, thickness)
        {
            // Name has an internal setter, so a constructor is the only public way to set it.
            Name = name;
            LineStyle = lineStyle;
            IsVisible = isVisible;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PlotSeries"/> class.
        /// </summary>
        /// <param name="name">Name of the plot.</param>
        /// <param name="stroke">The stroke that defines the drawing style of the plot</param>
        /// <param name="plotStyle">Style to plot with.</param>
        public PlotSeries(string name, Stroke stroke, PlotStyle plotStyle = PlotStyle.Line) : this(stroke, plotStyle)
        {
            Name = name;
        }

        /// <summary>
        /// Resets the furthest update index to the end of the series.
        /// </summary>
        protected internal virtual void ResetFurthestUpdateIndex() => FurthestUpdateIndex = Math.Max(0, Count - 1);

        /// <summary>
        /// Makes a deep clone of <see cref="PlotSeries"/>.
        /// </summary>
        /// <returns>A deep clone of the <see cref="PlotSeries"/>.</returns>
        public PlotSeries Clone()
        {
            var clone = new PlotSeries(Name, Stroke with { }, PlotStyle)
            {
                PriceMarker = new PriceMarker(PriceMarker.Formatter),
                IsEditorBrowsable = IsEditorBrowsable,
                IsColorEditorBrowsable = IsColorEditorBrowsable,
                FurthestUpdateIndex = FurthestUpdateIndex
            };
            clone._values.AddRange(_values);
            foreach (var (index, color) in Colors.Index()) clone.Colors[index] = color;
            foreach (var (index, isLineBreak) in IsLineBreak.Index()) clone.IsLineBreak[index] = isLineBreak;
            return clone;
        }

        /// <inheritdoc/>
        public override double this[int index]
        {
            // Reads go through the base indexer, which may calculate the owning indicator up to
            // this index first.
            get => base[index];
            set
            {
                // Keeps the lowest index written since the last reset, so a recalculation can
                // start there. Example: a reset at Count 100 gives 99; writing index 70 and then
                // 40 leaves 40. Until the first reset the value is 0, and writes cannot raise it.
                FurthestUpdateIndex = Math.Min(index, FurthestUpdateIndex);
                base[index] = value;
            }
        }
    }
}
