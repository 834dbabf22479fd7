using Prilarel.Core;

namespace Prilarel.Scripts.Api.Attributes;

/// <summary>
/// Defines metadata for a script parameter, including its display name, group, and order.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class ParameterAttribute : Attribute
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ParameterAttribute"/> class with the specified display name.
    /// </summary>
    /// <param name="name">The display name of the parameter.</param>
    public ParameterAttribute(string name)
    {
        // This name is only for display and has nothing to do with the property's identifier.
        // Order defaults to 0, so parameters that leave it unset share one sort position.
        // ShowInSignature is a NullableBool, so leaving it unset is distinct from setting it to
        // false.
        Name = name;
    }

    /// <summary>
    /// The name of the parameter as it appears to the user in the UI.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// The group this parameter belongs to (for UI organization purposes).
    /// </summary>
    public string? GroupName { get; set; }

    /// <summary>
    /// Gets or sets the detailed description of the parameter, shown as a tooltip in the UI.
    /// </summary>
    public string? Description { get; set; }

    /// <summary>
    /// Represents the sort order of the parameter, either in its group or whole.
    /// </summary>
    public int Order { get; set; }

    /// <summary>
    /// Defines whether this parameter appears in the strategy or indicator naming signature.
    /// </summary>
    public NullableBool ShowInSignature { get; set; }
}

/// <summary>
/// Specifies the sort order of a parameter group.
/// </summary>
/// <param name="groupName">The group name.</param>
/// <param name="order">The order.</param>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class ParameterGroupOrderAttribute(string groupName, int order) : Attribute
{
    /// <summary>
    /// The name of the parameter group.
    /// </summary>
    public string GroupName { get; } = groupName;

    /// <summary>
    /// Represents the sort order of the parameter group.
    /// </summary>
    public int Order { get; } = order;
}
