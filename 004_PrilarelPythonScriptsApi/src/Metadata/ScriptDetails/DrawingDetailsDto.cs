/*
 * Script-details payload for drawings that adds a serialized point count to the base details and
 * declares no JSON migrations of its own.
 */
using System.Text.Json.Serialization;
using Prilarel.Core;
using Prilarel.Model.Shared;

namespace Prilarel.Python.Scripts.Api.Metadata.ScriptDetails;

[GeneratorIgnore]
public class DrawingDetailsDto : ScriptDetailsDto, IHasJsonMigrations<DrawingDetailsDto>
{
    public static JsonMigration<DrawingDetailsDto>[] Migrations { get; } = [];

    /// <summary>
    /// Migrates the inherited part first, then applies this type's migrations up to
    /// maxJsonVersionId.
    /// </summary>
    public override DrawingDetailsDto JsonMigrate(long maxJsonVersionId = long.MaxValue)
    {
        base.JsonMigrate(maxJsonVersionId);
        return JsonVersionedExtensions.JsonMigrate(this, maxJsonVersionId);
    }

    /// <summary>
    /// If the JSON has no points_count, the value stays at its initializer, 0.
    /// </summary>
    [JsonPropertyName("points_count")]
    public int PointsCount { get; set; } = 0;
}
