/*
 * Tags a property or field with JSON version ids, at most once per member and not inherited by
 * derived members.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Prilarel.Model.Shared;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
public sealed class JsonVersionInfoAttribute : Attribute
{

    /// <summary>
    /// Because this is required, the parameterless constructor needs an initializer such as
    /// SinceJsonVersionId = 2, while the long constructor satisfies it through SetsRequiredMembers.
    /// </summary>
    public required long SinceJsonVersionId { get; init; } = IHasJsonVersionId.InitialVersionId;

    public long? UntilJsonVersionId { get; init; }

    public JsonVersionInfoAttribute()
    {
    }

    [SetsRequiredMembers]
    public JsonVersionInfoAttribute(long sinceJsonVersionId)
    {
        SinceJsonVersionId = sinceJsonVersionId;
    }

}
