namespace Prilarel.Scripts.Api.Attributes;

/// <summary>
/// Specifies the name of the plot.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class PlotAttribute : Attribute
{
    /// <summary>
    /// Name of the plot, supplied when the attribute is applied to a property.
    /// </summary>
    public PlotAttribute(string name) => this.Name = name;

    /// <summary>
    /// Read-only, so the plot name comes only from the attribute argument.
    /// </summary>
    public string Name { get; }
}
