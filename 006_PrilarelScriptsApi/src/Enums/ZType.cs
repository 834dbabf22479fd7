using System.ComponentModel;

namespace Prilarel.Scripts.Api.Enums;

/// <summary>
/// Specifies where the drawing should be rendered relative to the chart.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public enum ZType
{
    /// <summary>
    /// Renders the object above all chart elements.
    /// </summary>
    AboveChart,

    /// <summary>
    /// Renders the object beneath all chart elements.
    /// </summary>
    BelowChart,

    /// <summary>
    /// Renders the object above and beneath the chart.
    /// </summary>
    AboveAndBelowChart
}
