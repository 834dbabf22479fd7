namespace Prilarel.Model.Shared;

/// <summary>
/// Marks a type or property whose JSON is written inline, on one line.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
public sealed class InlineObjectAttribute : Attribute;
