namespace Prilarel.Core;

/// <summary>
/// Marks a type or member that the generated script wrappers leave out.
/// </summary>
[AttributeUsage(AttributeTargets.All)]
public sealed class GeneratorIgnoreAttribute : Attribute;

/// <summary>
/// Marks a hook that the generated script wrappers do not wrap.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class DoNotWrapAttribute : Attribute;

/// <summary>
/// Marks a member that the generated script wrappers wrap even where they would not by default.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
public sealed class ForceWrapAttribute : Attribute;

/// <summary>
/// The name a wrapped overload is given.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class OverloadNameAttribute(string name) : Attribute
{
	public string Name { get; } = name;
}
