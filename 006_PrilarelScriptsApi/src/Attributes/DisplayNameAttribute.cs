namespace Prilarel.Scripts.Api.Attributes;

/// <summary>
/// Specifies the display name of a parameter or input group.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public sealed class DisplayNameAttribute : Attribute
{
    /// <summary>
    /// Stores the name given in the attribute usage, unchanged.
    /// </summary>
    public DisplayNameAttribute(string name) => this.DisplayName = name;

    /// <summary>
    /// Read-only, so the name is fixed by the attribute usage.
    /// </summary>
    public string DisplayName { get; }
}
