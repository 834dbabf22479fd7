namespace Prilarel.Scripts.Api.Attributes;

/// <summary>
/// Defines the valid numeric range and step (increment) for a parameter value.
/// Applies to numeric parameter types such as int, long, float, or double.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class NumericRangeAttribute : Attribute
{
    /// <summary>
    /// Initializes a new instance of the <see cref="NumericRangeAttribute"/> class,
    /// defining the allowed range and step interval for a numeric parameter.
    /// </summary>
    /// <param name="minValue">
    /// The minimum allowed value for the parameter.
    /// Defaults to <c>0</c> if not specified.
    /// </param>
    /// <param name="maxValue">
    /// The maximum allowed value for the parameter.
    /// Defaults to <c>int.MaxValue</c> (2,147,483,647) if not specified.
    /// </param>
    /// <param name="step">
    /// The step size (interval) by which the parameter value increases or decreases.
    /// Defaults to <c>1</c> if not specified.
    /// For example, a step of <c>0.1</c> allows values such as <c>1.0</c>, <c>1.1</c>, <c>1.2</c>, etc.
    /// </param>
    public NumericRangeAttribute(double minValue = 0, double maxValue = int.MaxValue, double step = 1)
    {
        // The defaults are 0 and int.MaxValue, so an attribute with no arguments allows only
        // non-negative values. The constructor does not check that min is at most max or that step
        // is positive.
        MinValue = minValue;
        // The int.MaxValue default still applies when the attribute is placed on a long or double
        // property.
        MaxValue = maxValue;
        // For a step of 0.25 with a minimum of 0, the reachable values are 0, 0.25, 0.5 and so on.
        Step = step;
    }

    /// <summary>
    /// Gets or sets the minimum allowed value for the numeric parameter.
    /// </summary>
    public double MinValue { get; set; }

    /// <summary>
    /// Gets or sets the maximum allowed value for the numeric parameter.
    /// </summary>
    public double MaxValue { get; set; }

    /// <summary>
    /// Gets or sets the increment or step interval between each valid parameter value.
    /// </summary>
    public double Step { get; set; }
}
