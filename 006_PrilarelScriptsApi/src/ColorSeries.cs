using Prilarel.Scripts.Api.Models;

namespace Prilarel.Scripts.Api
{
    /// <summary>
    /// Each index has a different color rather than a <see cref="Color"/>
    /// </summary>
    public class ColorSeries : Series<Color>
    {
        /// <summary>
        /// Used only when no plot series was given; defaults to Color.Transparent.
        /// </summary>
        private readonly Color _defaultColor;
        /// <summary>
        /// When set, the default is read from the plot's Color at each access, not copied, so
        /// changing the plot colour changes every index that has no stored value.
        /// </summary>
        private readonly PlotSeries? _plotSeries;

        /// <summary>
        /// The default value for items in the series.
        /// </summary>
        protected override Color DefaultValue => _plotSeries?.Color ?? _defaultColor;

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorSeries"/> class.
        /// </summary>
        /// <param name="plotSeries">The plot series.</param>
        public ColorSeries(PlotSeries plotSeries)
        {
            _plotSeries = plotSeries;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorSeries"/> class.
        /// </summary>
        /// <param name="defaultColor">Color used for indexes without an explicit value. Defaults to <see cref="Color.Transparent"/>.</param>
        public ColorSeries(Color? defaultColor = null)
        {
            _defaultColor = defaultColor ?? Color.Transparent;
        }

        /// <inheritdoc/>
        public override Color this[int index]
        {
            // Skips the base getter, so a read never triggers the owning indicator's calculation.
            // Past the end it returns the current default without growing the series.
            get => index >= Count ? DefaultValue : _values[index];
            // Gaps filled by the base setter store the default colour current at that moment, so
            // they do not follow later plot colour changes.
            set => base[index] = value;
        }
    }
}
